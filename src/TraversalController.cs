/*
 * Builds and runs one procedurally generated traversal level and ends it with a scene change.
 * Start seeds Random from the current area-map node and picks that node's style, an environment,
 * the player's vehicle and its stats. It then builds the road mesh, decoration, trees, end flag
 * and enemy copters along the x axis, all from one Random stream. Update steers the car from
 * pointer input, fires missiles on short taps and starts level completion once the camera passes
 * the end position. OnMissileHit applies damage, explosions, screen shake and flashes. Player
 * death and completion both fade out through DoScreenFadeOut and load another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using VacuumShaders;
using VacuumShaders.MeshMaterializer;
using UnityEngine.UI;


public class TraversalController : MonoBehaviour {

    private static TraversalController instance = null;
    /// <summary>
    /// Finds the component on first access with FindObjectOfType and caches it. If none exists it
    /// logs an error and returns null, and it searches the scene again on every later access.
    /// </summary>
    public static TraversalController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TraversalController>();
            }

            if (instance == null)
            {
                Debug.LogError("There must be an object of typer 'TraversalController' in the scene!");
            }

            return instance;
        }
    }

    /// <summary>
    /// Whatever is assigned in the inspector is replaced in Start by a freshly instantiated prefab
    /// of the player's vehicle.
    /// </summary>
    public GameObject car;
    /// <summary>
    /// The camera target. Update moves it at base speed only, so it ignores steering and keeps
    /// moving after the car is destroyed.
    /// </summary>
    public GameObject carRabbit;
    public GameObject missile;
    public GameObject missileExplosion;
    public GameObject vehicleExplosion;
    public GameObject vehicleTokenPrefab;
    public GameObject bricksCollapse;

    /// <summary>
    /// The Vehicle component of the spawned car. It owns the player's missiles and takes the
    /// player's health.
    /// </summary>
    private Vehicle playerVehicle;

    public float playerMissileSpeed = 50f;
    public float playerMissileAcceleration = 0f;

    /// <summary>
    /// The minimum number of seconds between player shots, taken from the vehicle definition and
    /// checked against lastMissileFireTime in Update.
    /// </summary>
    private float missilerate;

    /// <summary>
    /// Maps the pointer's distance from the car to the steering speed that Update adds on top of
    /// the base velocity.
    /// </summary>
    public AnimationCurve inputMovementSpeed;
    public Camera traversalCamera;
    private InGameCam inGameCam;
    public GameObject world;


    /// <summary>
    /// Decoration, trees and enemies are scattered from x = -2 * segmentSize up to segmentCount *
    /// segmentSize, which is -20 to 1500 with the defaults. The level ends at segmentSize *
    /// (segmentCount - overflowSegments) = 10 * 135 = 1350. Road vertices are spaced by the size
    /// argument of BuildRoadMesh rather than by segmentSize.
    /// </summary>
    public float segmentSize = 10;
    public int segmentCount = 150;
    public int overflowSegments = 15;

    /// <summary>
    /// Seconds for each screen fade. Scene loads wait fadeTime + 1, which is 2.2 s.
    /// </summary>
    private float fadeTime = 1.2f;

    /// <summary>
    /// Holds -1 until Start reads the profile. Start maps -1 to definition 0.
    /// </summary>
    private int vehicleID = -1;

    public float vehicleBaseSpeed = 30;
    public Vector3 vehicleBaseDirection = new Vector3( -1, 0, 0 );

    /// <summary>
    /// Recomputed every Update. A fired missile takes it as its base velocity, so missiles inherit
    /// the car's motion.
    /// </summary>
    public Vector3 carVelocity;

    List<Vehicle> enemies = new List<Vehicle>();

    /// <summary>
    /// Selects the distance band, height, scale and stretch that InstantiateDecorationMesh uses.
    /// </summary>
    public enum DecorationType
    {
        Near, Far, VeryFar
    }

    /// <summary>
    /// The plane z = 0. The pointer ray is intersected with it to get the world point the player is
    /// aiming or steering at.
    /// </summary>
    Plane inputPlane = new Plane( Vector3.back, Vector3.zero );

    private LevelStyle style;

    private float lastMouseDownTime;
    /// <summary>
    /// A press released within this many seconds counts as a tap and fires. A press held at least
    /// this long steers instead.
    /// </summary>
    public float tapThreshold = 0.12f;

    public Vector3 carSpawnPosition = new Vector3( 10, 0, 3 );
    /// <summary>
    /// Planes spawn 18 units above hovercraft height.
    /// </summary>
    public Vector3 planeSpawnPosition = new Vector3( 10, 18, 3 );

    /// <summary>
    /// Dead zone for steering. A hovercraft needs |dx| &gt; 2, and a plane needs squared distance
    /// &gt; 4.
    /// </summary>
    public float movementThreshold = 2;

    private float lastMissileFireTime;

    /// <summary>
    /// Shown only while ScreenFlash runs. Its alpha is driven down to zero and it is then
    /// deactivated.
    /// </summary>
    public Image flashImage;

    // Use this for initialization
    void Start () {

        // Seeding from the map position makes the level's layout repeat for the same area-map
        // node.
        Random.seed = GameController.Instance.areaMapMetaLayer.GetSeedFromPosition(GameController.Instance.areaMapMetaLayer.currentRow, GameController.Instance.areaMapMetaLayer.currentCol);

        // The node's styleIndex picks which LevelStyle from the style database dresses this level.
        int index = GameController.Instance.areaMapMetaLayer.GetNodeAt(GameController.Instance.areaMapMetaLayer.currentRow, GameController.Instance.areaMapMetaLayer.currentCol).styleIndex;
        
        style = GameController.Instance.styleDB.datasets.values[ index ];

        if( style.environmentSettings.Count > 0 ) {
            // When the style has environments, this reseed replaces the position seed for every
            // Random call that follows. The environment choice and all the road, decoration, tree
            // and enemy placement then depend on the number of levels played.
            Random.seed = GameController.Instance.PlayerProfile.TotalLevelsPlayed; // reseed random with a constant level stream seed

            int levelEnvironment = Random.Range( 0, style.environmentSettings.Count );

            GameObject environmentGo = style.environmentSettings[ levelEnvironment ];
            EnvironmentSetting environmentSetting = environmentGo.GetComponent<EnvironmentSetting>();

            // The environment writes a name through this ref argument, and the result is not used
            // here.
            string name = string.Empty;

            environmentSetting.Setup( world, ref name );
        }
        else {
            Debug.LogError( "Style does not have any EnvironmentSettings - no lighting or colors set!" );
        }


        vehicleID = GameController.Instance.PlayerProfile.VehicleID;

        if( vehicleID == -1 ) {
            vehicleID = 0;
        }

        // The ID indexes the definition table directly, so it must be a valid index.
        VehicleDefinition vehicleDefinition = VehicleDefinition.vehicleDefinitions[ vehicleID ];

        car = ( GameObject ) Instantiate( Resources.Load<GameObject>( "Prefabs/Vehicles/" + vehicleDefinition.model ) );

        // Hovercraft and plane use their own spawn positions. Any other vehicle type keeps the
        // prefab's position.
        if( vehicleDefinition.type == VehicleType.Hovercraft ) {
            car.transform.localPosition = carSpawnPosition;
        }

        if( vehicleDefinition.type == VehicleType.Plane ) {
            car.transform.localPosition = planeSpawnPosition;
        }

        car.GetComponent<Vehicle>().AnimationSpeed = 1;
        car.transform.localScale = Vector3.one * vehicleDefinition.traversalScale;
        // The rabbit always starts at the hovercraft spawn, so for a plane the camera target sits
        // 18 units below the vehicle.
        carRabbit.transform.position = carSpawnPosition;

        AudioPlayer.PlaySound(playerVehicleDrivingAudioEvent, car);

        // The profile's vehicle level indexes the speed here, and also the health below and the
        // damage when firing. Each of those arrays needs an entry for that level.
        int level = GameController.Instance.PlayerProfile.VehicleLevel;
        vehicleBaseSpeed = vehicleDefinition.speed[ level ];


        playerVehicle = car.GetComponent<Vehicle>();
        playerVehicle.id = vehicleID;

        // The prefab check sits in the loop condition, so no smoke is made when the vehicle has no
        // smoke prefab. Passing false to SetParent keeps the local transform, so each smoke effect
        // sits at its emitter.
        for( int i = 0; i < playerVehicle.smokeEmitters.Length && playerVehicle.smokePartileSystem; i++ ) {
            GameObject smoke = Instantiate( playerVehicle.smokePartileSystem ) as GameObject;
            smoke.transform.SetParent( playerVehicle.smokeEmitters[ i ], false );
        }

        missilerate = vehicleDefinition.missilerate;


        inGameCam = traversalCamera.GetComponent<InGameCam>();

        // The camera follows the rabbit, not the car, so steering moves the car within the frame
        // while the view scrolls at base speed.
        inGameCam.Target = carRabbit.transform;

        inGameCam.SetState( InGameCamState.StartingTraversal );

        // Switches the camera from StartingTraversal to Traversal after 2 seconds.
        StartCoroutine( ChangeCamState() );

        playerVehicle.health = vehicleDefinition.health[ level ];


        // The Build calls and the loops below all draw from the same seeded Random stream.
        // Reordering them, or adding Random calls between them, changes the layout a given seed
        // produces.
        BuildRoadMesh(15, 0.3f, 0.3f, 0.1f);

        BuildDecoMesh();

        BuildTrees();

        BuildEndGate();


        // Places near decorations every 35 to 70 units from x = -20. For example they might sit at
        // -20, 30, 92 and so on, until x reaches 1500.
        for(float i = -2*segmentSize; i < segmentCount*segmentSize; i += UnityEngine.Random.Range(35f, 70f))
        {
            InstantiateDecorationMesh(DecorationType.Near, i);
        }

        for (float i = -2*segmentSize; i < segmentCount*segmentSize; i += UnityEngine.Random.Range(8f, 15f))
        {
            InstantiateDecorationMesh(DecorationType.Far, i);
        }

        for( float i = -2 * segmentSize; i < segmentCount * segmentSize; i += UnityEngine.Random.Range( 30f, 60f ) )
        {
            InstantiateDecorationMesh( DecorationType.VeryFar, i );
        }

        // Every enemy uses vehicle definition 4. They start at 35 segments (x = 350) and are
        // spaced 60 to 100 units apart, 15 to 50 units up, with z jittered by ±0.5.
        int id = 4;
        for (float i = 35 * segmentSize; i < segmentCount*segmentSize; i += UnityEngine.Random.Range(60f, 100f))
        {
            VehicleDefinition def = VehicleDefinition.vehicleDefinitions[id];

            GameObject tempEnemy = Instantiate(Resources.Load<GameObject>("Prefabs/Vehicles/" + def.model),  Vector3.right * i + Vector3.forward * UnityEngine.Random.Range(-0.5f, 0.5f) + Vector3.up* UnityEngine.Random.Range(15f, 50f), Quaternion.Euler(0, 180, -10));
            // The EnemyCopter component is added at runtime. OnMissileHit reads its velocity to
            // throw debris when the enemy dies.
            tempEnemy.AddComponent<EnemyCopter>();
            Vehicle v = tempEnemy.GetComponent<Vehicle>();
            v.isEnemy = true;
            v.id = id;

            tempEnemy.transform.SetParent(world.transform, true);
            tempEnemy.transform.localScale = Vector3.one * def.traversalScale * 1.3f;
            enemies.Add(v);

            // With health 1, any missile whose damage is at least 1 destroys the enemy in one hit.
            v.health = 1;
         }



        // Moves the Fabric audio listener onto the main camera for this scene. Both scene exits
        // move it back before loading.
        AudioPlayer.MoveFabricAudioListener(Fabric.FabricManager.Instance.gameObject, Camera.main.gameObject);

        AudioPlayer.PlaySound(traversalMusicAudioEvent, null);

        DoScreenFadeIn();

    }

    /// <summary>
    /// Gives the camera 2 seconds in its starting state before it enters normal traversal.
    /// </summary>
    private IEnumerator ChangeCamState()
    {
        yield return new WaitForSeconds(2);

        inGameCam.SetState( InGameCamState.Traversal );
    }

	/// <summary>
	/// Places two rows of colored add-ons every 50 to 80 units, one on the near side (z -5 to -3)
	/// and one on the far side (z 7 to 9). Each gets a random yaw and a 4x to 6x scale. Nothing is
	/// placed if the style has none. The vertical range 0 to 0 always gives 0.
	/// </summary>
	void BuildDecoMesh() {
        //adding random building objects to the world with watchtower.
        if (style.decorationAddOnsColored.Count > 0)
        {
            for (float x = -2 * segmentSize; x < segmentCount * segmentSize; x += (UnityEngine.Random.Range(50f, 80f)))
            {
                GameObject mesh = Instantiate(style.decorationAddOnsColored[UnityEngine.Random.Range(0, style.decorationAddOnsColored.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(-5f, -3f) + Vector3.up * UnityEngine.Random.Range(0f, 0f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(4f, 6f);
                mesh.transform.SetParent(world.transform, true);
            }


            for (float x = -2 * segmentSize; x < segmentCount * segmentSize; x += (UnityEngine.Random.Range(50f, 80f)))
            {
                GameObject mesh = Instantiate(style.decorationAddOnsColored[UnityEngine.Random.Range(0, style.decorationAddOnsColored.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(0f, 0f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(4f, 6f);
                mesh.transform.SetParent(world.transform, true);
            }
        }
	}

	/// <summary>
	/// Places two passes of trees, each every 24 to 60 units. At each step one tree is placed, then
	/// there is a 50% chance of a second tree and a 30% chance of a third. Each extra tree first
	/// advances x by 4 to 6 units, so the next step continues from that point. For example: a tree
	/// at -20, a second at -15, a third at -10, then the next step at -10 + (24 to 60).
	/// </summary>
	void BuildTrees(){
        //spawning trees over different spaning and randomly. 
        if(style.treePrefabs.Count > 0)
        {

            for (float x = -2 * segmentSize; x < segmentCount * segmentSize; x += (UnityEngine.Random.Range(24f, 60f)))
            {
                float propability = 0.5f;

                GameObject mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                mesh.transform.SetParent(world.transform, true);
                // Removes the first collider found in the tree's hierarchy so the trees act only
                // as scenery.
                Destroy(mesh.GetComponentInChildren<Collider>());


                // Range(0,1) falls below 0.5 about half the time, so this branch adds a tree with
                // 50% probability. The 0.3 check below gives 30%.
                if (propability > UnityEngine.Random.Range(0f, 1f))
                {
                    x += UnityEngine.Random.Range(4f, 6f);
                    mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                    mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                    mesh.transform.SetParent(world.transform, true);
                    Destroy(mesh.GetComponentInChildren<Collider>());
                }

                propability = 0.3f;

                if (propability > UnityEngine.Random.Range(0f, 1f))
                {
                    x += UnityEngine.Random.Range(4f, 6f);
                    mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                    mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                    mesh.transform.SetParent(world.transform, true);
                    Destroy(mesh.GetComponentInChildren<Collider>());
                }
            }

            for (float x = -2 * segmentSize; x < segmentCount * segmentSize; x += (UnityEngine.Random.Range(24f, 60f)))
            {
                float propability = 0.5f;

                // Only this first tree of the second pass is placed at z -4.5 to -3. The extra
                // trees in this pass use z 7 to 9, like the first pass.
                GameObject mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.back * UnityEngine.Random.Range(3f, 4.5f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                mesh.transform.SetParent(world.transform, true);
                Destroy(mesh.GetComponentInChildren<Collider>());


                if (propability > UnityEngine.Random.Range(0f, 1f))
                {
                    x += UnityEngine.Random.Range(4f, 6f);
                    mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                    mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                    mesh.transform.SetParent(world.transform, true);
                    Destroy(mesh.GetComponentInChildren<Collider>());
                }

                propability = 0.3f;

                if (propability > UnityEngine.Random.Range(0f, 1f))
                {
                    x += UnityEngine.Random.Range(4f, 6f);
                    mesh = Instantiate(style.treePrefabs[UnityEngine.Random.Range(0, style.treePrefabs.Count)], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range(7, 9f) + Vector3.up * UnityEngine.Random.Range(-2f, -1f), Quaternion.Euler(0, UnityEngine.Random.Range(-180f, 180f), 0)) as GameObject;
                    mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(2f, 3f);
                    mesh.transform.SetParent(world.transform, true);
                    Destroy(mesh.GetComponentInChildren<Collider>());
                }
            }
        }


	}

    /// <summary>
    /// Places the flag at x = segmentSize * (segmentCount - overflowSegments), which is 1350 by
    /// default. That is the camera x at which Update ends the level.
    /// </summary>
    void BuildEndGate() {

        //spawning the end level gate flag after the last segment of the road

        var pos = segmentSize * (segmentCount - overflowSegments);

        // The style's prefab only decides whether a flag appears. The object instantiated is
        // always loaded from Resources.
        if (style.endLevelObjectPrefab != null) {

            GameObject mesh = Instantiate( Resources.Load("Prefabs/EndFlag"), Vector3.right *pos + Vector3.forward + Vector3.up, Quaternion.Euler(0,90,0)) as GameObject;
            mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range(6f, 6f);
            mesh.transform.SetParent(world.transform, true);
            // Removes the EndFlag component and a collider, leaving the flag as decoration only.
            Destroy(mesh.GetComponentInChildren<EndFlag>());
            Destroy(mesh.GetComponentInChildren<Collider>());
        }

    }

    /// <summary>
    /// Builds one strip mesh. Each segment adds three vertices: row 0 at z ≈ 0 and row 1 at z ≈
    /// -size, both with jittered height and depth, and row 2 at (-size, y -15) forming the side
    /// wall. With size 15, segment 2's vertices are near (30,0,0), (30,0,-15) and (30,-15,-15).
    /// </summary>
    void BuildRoadMesh( float size = 15, float heightVariance = 0.3f, float depthVariance = 0.3f, float colorVariance = 0.1f )
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector3> normals = new List<Vector3>();
        List<Color> colors = new List<Color>();
        List<int> triangles = new List<int>();

        // three vertices per segment: two on the road surface, one down the side
        for( int segment = 0; segment <= segmentCount; segment++ )
        {
            for( int row = 0; row <= 2; row++ )
            {
                bool isSide = row == 2;

                float height = isSide ? -15f : UnityEngine.Random.Range( -heightVariance, heightVariance );
                // For the side row, (row - 1) * size equals size, so the side vertex hangs 15
                // units directly below row 1's nominal depth.
                float depth = isSide ? -( ( row - 1f ) * size ) : -row * size + UnityEngine.Random.Range( -depthVariance, depthVariance );

                vertices.Add( new Vector3( segment * size, height, depth ) );
                normals.Add( isSide ? Vector3.back : Vector3.up );

                if( isSide )
                {
                    // Tints each vertex by up to ±colorVariance. The floor tint uses
                    // floorColors[0], so the style needs at least one floor color.
                    colors.Add( style.sideColor * ( 1f + UnityEngine.Random.Range( -colorVariance, colorVariance ) ) );
                }
                else
                {
                    colors.Add( style.floorColors[ 0 ] * ( 1f + UnityEngine.Random.Range( -colorVariance, colorVariance ) ) );
                }
            }
        }

        int vertexIndex = 0;
        // Runs one iteration per pair of neighboring segments, which is segmentCount iterations
        // (150). Each adds a top quad (rows 0–1) and a side quad (rows 1–2) as two triangles each,
        // 12 indices in all. The stride of 3 steps to the next segment's vertices.
        for( int i = 0; i < vertices.Count / 3 - 1; i++ )
        {
            triangles.Add( vertexIndex );
            triangles.Add( vertexIndex + 3 );
            triangles.Add( vertexIndex + 4 );
            triangles.Add( vertexIndex + 4 );
            triangles.Add( vertexIndex + 1 );
            triangles.Add( vertexIndex );

            triangles.Add( vertexIndex + 1 );
            triangles.Add( vertexIndex + 4 );
            triangles.Add( vertexIndex + 5 );
            triangles.Add( vertexIndex + 5 );
            triangles.Add( vertexIndex + 2 );
            triangles.Add( vertexIndex + 1 );

            vertexIndex += 3;
        }

        Mesh roadMesh = new Mesh();
        roadMesh.vertices = vertices.ToArray();
        roadMesh.normals = normals.ToArray();
        roadMesh.triangles = triangles.ToArray();
        roadMesh.colors = colors.ToArray();
        roadMesh.RecalculateBounds();
        roadMesh.Optimize();

        GameObject road = new GameObject();
        road.name = "RoadMesh";

        MeshFilter meshFilter = road.AddComponent<MeshFilter>();
        meshFilter.mesh = roadMesh;

        MeshRenderer meshRenderer = road.AddComponent<MeshRenderer>();
        meshRenderer.material = new Material( Shader.Find( LevelMeshBuilder.shaderName ) );
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshRenderer.receiveShadows = false;

        // A non-convex mesh collider gives the road exact collision against its jittered surface.
        MeshCollider meshCollider = road.AddComponent<MeshCollider>();
        meshCollider.convex = false;
        meshCollider.isTrigger = false;

        // Shifts the strip to z = 10, so the road surface spans world z from about 10 to -5. The
        // road is not parented under world.
        road.transform.position = new Vector3( 0, 0, 10 );
    }

    /// <summary>
    /// Clones a random free decoration into one distance band and then drops it 100 units. The
    /// style's decorationInsertsFree list must not be empty. Only the first MeshFilter and
    /// MeshRenderer in the clone's hierarchy are recolored and given a new material.
    /// </summary>
    void InstantiateDecorationMesh( DecorationType type, float x )
    {
        GameObject mesh = null;

        switch( type )
        {
            case DecorationType.Near:
                mesh = Instantiate( style.decorationInsertsFree[ UnityEngine.Random.Range( 0, style.decorationInsertsFree.Count ) ], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range( -15f, -10f ) + Vector3.up * UnityEngine.Random.Range( 2f, 4f ), Quaternion.Euler( 0, UnityEngine.Random.Range( -180f, 180f ), 0 ) ) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range( 10f, 11f );
                mesh.transform.position += new Vector3( 0, -100, 0 );
                mesh.transform.SetParent( world.transform, true );
                break;

            case DecorationType.Far:
                mesh = Instantiate( style.decorationInsertsFree[ UnityEngine.Random.Range( 0, style.decorationInsertsFree.Count ) ], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range( 15f, 35f ) + Vector3.up * UnityEngine.Random.Range( 20f, 30f ), Quaternion.Euler( 0, UnityEngine.Random.Range( -20f, 20f ), 0 ) ) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range( 10f, 11f );
                // Far pieces are stretched 1.5x along x and VeryFar pieces 2.5x, widening them
                // into background bands.
                mesh.transform.localScale = Vector3.Scale( mesh.transform.localScale, new Vector3( 1.5f, 1, 1 ) );
                mesh.transform.position += new Vector3( 0, -100, 0 );
                mesh.transform.SetParent( world.transform, true );
                break;

            case DecorationType.VeryFar:
                mesh = Instantiate( style.decorationInsertsFree[ UnityEngine.Random.Range( 0, style.decorationInsertsFree.Count ) ], Vector3.right * x + Vector3.forward * UnityEngine.Random.Range( 40f, 60f ) + Vector3.up * UnityEngine.Random.Range( -3f, -2f ), Quaternion.Euler( 0, UnityEngine.Random.Range( -20f, 20f ), 0 ) ) as GameObject;
                mesh.transform.localScale = mesh.transform.localScale * UnityEngine.Random.Range( 15f, 18f );
                mesh.transform.localScale = Vector3.Scale( mesh.transform.localScale, new Vector3( 2.5f, 1, 1 ) );
                mesh.transform.position += new Vector3( 0, -100, 0 );
                mesh.transform.SetParent( world.transform, true );
                break;
        }

        MeshFilter meshFilter = mesh.GetComponentInChildren<MeshFilter>();
        MeshRenderer meshRenderer = mesh.GetComponentInChildren<MeshRenderer>();

        // Reading MeshFilter.mesh gives this object its own mesh instance, so setting every vertex
        // to sideColor does not alter the prefab's shared mesh.
        Color[] colors = new Color[ meshFilter.mesh.vertices.Length ];
        for( int i = 0; i < colors.Length; i++ )
        {
            colors[ i ] = style.sideColor;
        }
        meshFilter.mesh.colors = colors;

        meshRenderer.material = new Material( Shader.Find( LevelMeshBuilder.shaderName ) );
        meshRenderer.receiveShadows = false;
        meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
    }


    /// <summary>
    /// Handles a missile touching a collider. Three early exits come first: hits on enemy missiles,
    /// on the missile's own owner and between enemies. After those, the missile explodes if it
    /// touched a vehicle or if an enemy fired it. Player missiles therefore pass through scenery,
    /// while enemy missiles explode on anything.
    /// </summary>
    public void OnMissileHit( TraversalMissile missile, Collider other ) {

        TraversalMissile otherMissile = other.GetComponent<TraversalMissile>();
  
        if( otherMissile && otherMissile.owner.isEnemy ) {
            // don't hit enemy missiles
            return;
        }

        Vehicle vehicle = other.GetComponent<Vehicle>();

        if( vehicle == missile.owner ) {
            // don't destroy missile owner
            return;
        }


        if( vehicle && vehicle.isEnemy && missile.owner.isEnemy ) {
            // dont hit own companions
            return;
        }

        bool strikedSomething = false;
        float shakestrength = 0;
        float shakeduration = 0;


        if( vehicle || missile.owner.isEnemy )
        {
            missile.Explode();

            // The explosion effect and shake happen only when the missile is visible on screen.
            if( missile.IsVisible() )
            {
                Instantiate( missileExplosion, missile.transform.position, Quaternion.identity );

                strikedSomething = true;
                shakestrength = missileImpactStrength;
                shakeduration = missileImpactDuration;
            }
        }

        // A vehicle hit always shakes the camera, with the player impact values replacing the
        // missile impact values, even when the missile was off screen.
        if ( vehicle ) {
            // missile has struck player or enemy
            vehicle.health -= missile.damage;

            if( vehicle.health <= 0 ) {
                Instantiate( vehicleExplosion, vehicle.transform.position, Quaternion.identity );
                GameObject brickSystem = Instantiate( bricksCollapse, vehicle.transform.position, Random.rotation ) as GameObject;
                if( !vehicle.isEnemy )
                {
                    StartCoroutine( OnPlayerDied() );

                    foreach( Rigidbody subBody in brickSystem.GetComponentsInChildren<Rigidbody>() ) {
                        // With the defaults this is 0.5 * 30 * (-1,0,0) = (-15,0,0), so the wreck
                        // keeps moving in the travel direction.
                        Vector3 force = 0.5f * vehicleBaseSpeed * vehicleBaseDirection;
                        subBody.AddForce( force, ForceMode.VelocityChange );
                    }
                }
                else
                {
                    // drop some rewarding vehicle token
                    Vector3 parentVelocity = vehicle.GetComponent<EnemyCopter>().velocity;
                    foreach( Rigidbody subBody in brickSystem.GetComponentsInChildren<Rigidbody>() ) {
                        // Debris takes 70% of the copter's velocity plus 20 units/s downward.
                        subBody.AddForce( 0.7f*parentVelocity + Vector3.down*20f, ForceMode.VelocityChange );
                    }

                    GameObject vehicleToken = Instantiate( vehicleTokenPrefab, vehicle.transform.position, Quaternion.identity ) as GameObject;                    
                }

                AudioPlayer.PlaySound( vehicleExplosionAudioEvent, vehicle.gameObject );
                // Destroy takes effect at the end of the frame, so vehicle.isEnemy can still be
                // read below.
                Destroy( vehicle.gameObject );
            }
            else
            {
                // The coroutine runs on the hit vehicle, so it stops if that vehicle is destroyed
                // before the blink ends.
                vehicle.StartCoroutine( VehicleFlash( vehicle ) );
            }

            if( !vehicle.isEnemy )
            {
                // player is under attack --- flash screen
                StartCoroutine(
                    ScreenFlash( playerImpactFlashAlpha, playerImpactFlashDuration == 0 ? float.MaxValue : 1/playerImpactFlashDuration )
                    );
            }

            strikedSomething = true;
            shakestrength = playerImpactStrength;
            shakeduration = playerImpactDuration;
        }


        if (strikedSomething)
        {
            
            inGameCam.Shake(shakestrength, shakeduration);
            Debug.Log("Shake!", missile.gameObject);
        } //someone striked over this missile

    }

    public void OnMissileTimeout( TraversalMissile missile ) {
        //you missed!
        Destroy( missile.gameObject );
    }

    /// <summary>
    /// Stops the music and engine sounds, fades out, waits 2.2 s unless immediate is set, hands the
    /// audio listener back to FabricManager and loads the LevelPlayer scene.
    /// </summary>
    public IEnumerator OnPlayerCompletedLevel( bool immediate = false )
    {

        AudioPlayer.StopSound(traversalMusicAudioEvent, null);
        AudioPlayer.StopSound(playerVehicleDrivingAudioEvent, car);
        DoScreenFadeOut();

        if( !immediate )
        {
            yield return new WaitForSeconds( fadeTime + 1 );
        }

        AudioPlayer.MoveFabricAudioListener(Camera.main.gameObject, Fabric.FabricManager.Instance.gameObject);
        SceneManager.LoadScene("LevelPlayer");

    }

    /// <summary>
    /// The flag allows only one fade-out per scene instance, even when death and completion both
    /// ask for one, or completion is requested on several frames.
    /// </summary>
    public void DoScreenFadeOut()
    {
        if (screenFadeOutStarted)
        {
            return;
        }

        screenFadeOutStarted = true;

        ScreenFadeFX fadeOut = ((GameObject)Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
        // When the fade finishes, OnFadeOutDone spawns a screen blocker.
        fadeOut.OnDone += new ScreenFadeFX.OnDoneDelegate(OnFadeOutDone);
        fadeOut.FadeOut(fadeTime);
    }

    public void DoScreenFadeIn()
    {
        ScreenFadeFX fadeIn = ((GameObject)Instantiate(Resources.Load("Prefabs/FXs/ScreenFadeFX"))).GetComponent<ScreenFadeFX>();
        fadeIn.FadeIn(fadeTime);
    }

    private void OnFadeOutDone()
    {
        Instantiate(Resources.Load("Prefabs/FXs/ScreenBlockerFX"));
    }

    /// <summary>
    /// Waits 1.5 s, then fades and waits fadeTime + 1. With the defaults AreaMap loads 3.7 s after
    /// the killing hit.
    /// </summary>
    public IEnumerator OnPlayerDied()
    {        
        AudioPlayer.StopSound(traversalMusicAudioEvent, null);
        AudioPlayer.StopSound(playerVehicleDrivingAudioEvent, car);
        yield return new WaitForSeconds( 1.5f );

        DoScreenFadeOut();
        yield return new WaitForSeconds( fadeTime + 1 );
        
        AudioPlayer.MoveFabricAudioListener(Camera.main.gameObject, Fabric.FabricManager.Instance.gameObject);
        SceneManager.LoadScene( "AreaMap" );

    }

    #region Missile Firing


    // Update is called once per frame
    void Update () {
        Vector3 movement = Vector3.zero;
        float score = 0;

        if (car)
        {
            Ray ray = traversalCamera.ScreenPointToRay(Input.mousePosition);

            
            float raycastDistance;
            inputPlane.Raycast(ray, out raycastDistance);
            Vector3 inputPosition = ray.GetPoint(raycastDistance);
            Vector3 movementDirection = inputPosition - car.transform.position;
            VehicleDefinition vehcicleInformation = VehicleDefinition.vehicleDefinitions[vehicleID];

            if (Input.GetMouseButtonDown(0))
            {
                lastMouseDownTime = Time.timeSinceLevelLoad;
            }
            else if (Input.GetMouseButton(0) == true && Time.timeSinceLevelLoad - lastMouseDownTime >= tapThreshold)
            {

                // input movement			
                if (vehcicleInformation.type == VehicleType.Hovercraft)
                {
                    // A hovercraft scales speed by its horizontal offset only. A plane uses the
                    // full distance to the pointer.
                    score = inputMovementSpeed.Evaluate(Mathf.Abs(movementDirection.x));
                }
                else
                {
                    score = inputMovementSpeed.Evaluate(movementDirection.magnitude);
                }

                // A hovercraft only speeds up or slows down along x. Within ±movementThreshold the
                // movement stays zero and score has no effect.
                if (vehcicleInformation.type == VehicleType.Hovercraft && movementDirection.x < -movementThreshold)
                {
                    movement = Vector3.left;
                }

                if (vehcicleInformation.type == VehicleType.Hovercraft && movementDirection.x > movementThreshold)
                {
                    movement = Vector3.right;
                }

                if (vehcicleInformation.type == VehicleType.Plane && movementDirection.sqrMagnitude > movementThreshold * movementThreshold)
                {
                    // don't move further down when already below ground level
                    if (movementDirection.y >= 0 || car.transform.position.y > 0)
                    {
                        movement = movementDirection.normalized;
                    }
                }
            }

            // For example, base 30 along (-1,0,0) plus Vector3.right * 10 gives (-20,0,0).
            // Translate applies this in the car's local space.
            carVelocity = vehicleBaseDirection * vehicleBaseSpeed + movement * score;
            car.transform.Translate(carVelocity * Time.deltaTime);

            // The accelerate and decelerate sounds latch against each other. Each plays once and
            // can only play again after the other has played. The speed thresholds are 15 and 40.
            if (movement == Vector3.left && !carDeaccelerateSoundPlayed && carVelocity.magnitude > 15f)
            {
                carDeaccelerateSoundPlayed = true;
                carAccelerateSoundPlayed = false;
                AudioPlayer.PlaySound(playerVehicleDeaccelerateAudioEvent, car);
            }
            if (movement == Vector3.right && !carAccelerateSoundPlayed && carVelocity.magnitude > 40f)
            {
                carDeaccelerateSoundPlayed = false;
                carAccelerateSoundPlayed = true;
                AudioPlayer.PlaySound(playerVehicleAccelerateAudioEvent, car);
            }

            if (Input.GetMouseButtonUp(0) &&
                Time.timeSinceLevelLoad - lastMouseDownTime < tapThreshold &&
                Time.timeSinceLevelLoad - lastMissileFireTime > missilerate)
            {
                int vehicleLevel = GameController.Instance.PlayerProfile.VehicleLevel;

                // The missile spawns at the vehicle's spawn point and faces the pointer.
                GameObject missileObj = Instantiate(missile, playerVehicle.missileSpawnPoint, Quaternion.LookRotation(movementDirection, Vector3.up)) as GameObject;
                // Instantiate copies the template's active state, so the clone is activated
                // explicitly.
                missileObj.SetActive(true);

                TraversalMissile traversalMissile = missileObj.GetComponent<TraversalMissile>();
                traversalMissile.baseVelocity = carVelocity;
                traversalMissile.owner = playerVehicle;
                traversalMissile.speed = this.playerMissileSpeed;
                traversalMissile.acceleration = this.playerMissileAcceleration;
                traversalMissile.damage = vehcicleInformation.damage[vehicleLevel];
                AudioPlayer.PlaySound(playerShootAudioEvent, car.gameObject);
                AudioPlayer.PlaySound(playerMissileTrailAudioEvent, traversalMissile.gameObject);

                for (int i = 0; i < playerVehicle.muzzleFlashEmitters.Length; i++)
                {
                    if (playerVehicle.muzzleFlashParticleSystem)
                    {
                        GameObject muzzleFlash = GameObject.Instantiate(playerVehicle.muzzleFlashParticleSystem);
                        muzzleFlash.transform.SetParent(playerVehicle.muzzleFlashEmitters[i], false);                        
                        muzzleFlash.transform.localPosition = Vector3.zero;
                    }
                }

                // The cooldown is measured from this moment of firing, not from the press.
                lastMissileFireTime = Time.timeSinceLevelLoad;
                Debug.Log("Player Pew!");           
            }

            // Uses the camera's x, which matches the end flag's position. The check repeats on
            // every later frame, and DoScreenFadeOut's flag keeps the fade from restarting.
            if (traversalCamera.transform.position.x > segmentSize * (segmentCount - overflowSegments))
            {
                // end traversal and load next scene
                StartCoroutine(OnPlayerCompletedLevel());
            }
        }
        		
		// Outside the car check, so the camera target keeps scrolling after the player's car is
		// destroyed and Unity's null check turns car false.
		carRabbit.transform.Translate(vehicleBaseDirection*vehicleBaseSpeed*Time.deltaTime);
        

	}

    /// <summary>
    /// Sets the image to the starting alpha, then lowers it by speed * deltaTime each frame until
    /// it goes below zero, then hides the image. Overlapping flashes share the one image.
    /// </summary>
    private IEnumerator ScreenFlash( float alpha, float speed )
    {
        flashImage.gameObject.SetActive( true );
        Color color = flashImage.color;
        color.a = alpha;
        flashImage.color = color;
        while( alpha >= 0 )
        {
            color.a = alpha;

            flashImage.color = color;
            alpha -= speed * Time.deltaTime;
            yield return null;
        }

        flashImage.gameObject.SetActive( false );
    }

    /// <summary>
    /// Sets the shader's _BlinkSwitch to 1 on every renderer under the target, then resets it to 0
    /// after half a second. Reading .material gives each renderer its own material instance.
    /// </summary>
    private IEnumerator VehicleFlash( Vehicle target )
    {
        foreach( SkinnedMeshRenderer skinnedMRenderer in target.GetComponentsInChildren<SkinnedMeshRenderer>() )
        {
            if( skinnedMRenderer != null )
            {
                skinnedMRenderer.material.SetFloat( "_BlinkSwitch", 1f );
            }
            else
            {
                Debug.LogWarning( "SkinnedMeshRenderer is null!" );
            }
        }

        foreach( MeshRenderer mRenderer in target.GetComponentsInChildren<MeshRenderer>() )
        {
            if( mRenderer != null )
            {
                mRenderer.material.SetFloat( "_BlinkSwitch", 1f );
            }
            else
            {
                Debug.LogWarning( "MeshRenderer is null!" );
            }
        }

        yield return new WaitForSeconds( .5f );

        foreach( SkinnedMeshRenderer skinnedMRenderer in target.GetComponentsInChildren<SkinnedMeshRenderer>() ) {
            if( skinnedMRenderer != null )
            {
                skinnedMRenderer.material.SetFloat( "_BlinkSwitch", 0 );
            }
            else
            {
                Debug.LogWarning( "SkinnedMeshRenderer is null!" );
            }
        }

        foreach( MeshRenderer mRenderer in target.GetComponentsInChildren<MeshRenderer>() )
        {
            if( mRenderer != null )
            {
                mRenderer.material.SetFloat( "_BlinkSwitch", 0 );
            }
            else
            {
                Debug.LogWarning( "MeshRenderer is null!" );
            }
        }


    }


    /// <summary>
    /// Latches for the accelerate and decelerate sounds in Update. Setting one clears the other.
    /// </summary>
    private bool carAccelerateSoundPlayed = false;
    private bool carDeaccelerateSoundPlayed = false;


    /// <summary>
    /// Event names passed to AudioPlayer. Driving and music are stopped by name on both scene
    /// exits.
    /// </summary>
    [Header("Audio")]
    [SerializeField]
    private string traversalMusicAudioEvent;
    [SerializeField]
    private string vehicleExplosionAudioEvent;
    [SerializeField]
    private string playerShootAudioEvent;
    [SerializeField]
    private string playerMissileTrailAudioEvent = "player/traversal/missile/trail";
    [SerializeField]
    private string playerVehicleDrivingAudioEvent;
    [SerializeField]
    private string playerVehicleAccelerateAudioEvent;
    [SerializeField]
    private string playerVehicleDeaccelerateAudioEvent;
    #endregion

    /// <summary>
    /// Set once by the first DoScreenFadeOut and never cleared within this scene.
    /// </summary>
    bool screenFadeOutStarted = false;

    public float enemyMissileSpeed = 50f;
    public float enemyMissileAcceleration = 100f;
    public float enemyAttackDelayMin = 1f;
    public float enemyAttackDelayMax = 4f;
    public float enemyHoverTimeMin = 2.6f;
    public float enemyHoverTimeMax = 3.6f;
    public float enemyHoverSpeed = 10;
    public float enemyMissileDelay = 0.5f;
    public float enemyMissileMisfireAngle = 10f;
    public float enemyMissileMisfireChance = 0.8f;

    /// <summary>
    /// Missile impact values are used for visible explosions. The player impact values below
    /// replace them whenever a vehicle is hit.
    /// </summary>
    public float missileImpactStrength = 0.4f;
    public float missileImpactDuration = 0.4f;

    public float playerImpactStrength = 0.6f;
    public float playerImpactDuration = 0.6f;


    /// <summary>
    /// Starting flash alpha and fade duration. OnMissileHit converts the duration into a fade
    /// speed.
    /// </summary>
    public float playerImpactFlashAlpha = 0.5f;
    public float playerImpactFlashDuration = 0.2f;

}
