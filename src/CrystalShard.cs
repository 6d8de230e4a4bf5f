/*
 * Runs a crystal that the player smashes, either through a swing meter or at once by entering it
 * in Spinjitzu, provided the crystal has no elemental power or the character's power matches it.
 * OnInitialize creates the swing meter and subscribes SwingMeterClick to it. OnEnter and OnPicked
 * show the meter, and a successful click starts DoExplode with the meter's amount. DoExplode
 * breaks the parent model into physics pieces, awards a token and orb, shows a progress counter,
 * damages enemies within ten times the amount, records the pickup and finally destroys the parent.
 * hasExploded keeps these paths from starting a second explosion.
 */
using UnityEngine;
using System.Collections;
using System;
using Fabric;
using System.Collections.Generic;

public class CrystalShard : InteractableObject
{
	public ParticleSystem lightParticles;
	public ElementalPower elementalPower;

	/// <summary>
	/// Set when the meter is shown or a Spinjitzu smash starts; DoExplode reads its NinjaID and
	/// power to choose the reward.
	/// </summary>
	private Character activeCharacter;

	[SerializeField]
	ParticleSystem parryParticleSystem;
	
	RangeSphere rangeSphere;

    private SwingMeter swingMeter;
    /// <summary>
    /// Set before DoExplode starts, so OnEnter and OnPicked stop offering the meter once a smash is
    /// under way.
    /// </summary>
    bool hasExploded = false;

    public SpriteRenderer icon;
    public float iconFadeDuration = 0.4f;

	[SerializeField, Header("Audio")] string explosionAudioEvent = "props/dark/crystal/explode";
	[SerializeField] string humLoopAudioEvent = "props/crystal/hum";

    /// <summary>
    /// The wait before breaking apart; it is skipped while the player is in Spinjitzu.
    /// </summary>
    float explosionDelay = 0.2f;


	#region Public interface

    public override int PickingPriority() {
        return 1;
    }

	protected override void OnInitialize()
	{

        if(icon != null) {
            // The icon starts fully transparent and becomes visible only through FadeIcon.
            icon.color = new Color(icon.color.r, icon.color.g, icon.color.b, 0.0f);
        }
        swingMeter = ((GameObject)Instantiate(Resources.Load("Prefabs/GUI/SwingMeter"))).GetComponent<SwingMeter>();
        swingMeter.gameObject.transform.parent = transform;
        // The meter reports every click through this handler, which either explodes the crystal or
        // plays the parry effect.
        swingMeter.OnClick += new SwingMeter.OnClickDelegate(SwingMeterClick);
	    AudioPlayer.PlaySound(humLoopAudioEvent, gameObject);
	}

    protected override void OnEnter(Character character)
    {
        // The player's matching powers are highlighted in the team GUI whenever the player enters
        // an unexploded crystal, even if it is not selected.
        if(character.isPlayer && !hasExploded)
        {
            NinjaTeamGUI ngui = InGameGUIController.Instance.ninjaTeamRoot.GetComponent<NinjaTeamGUI>();
            ngui.HighlightPowers(elementalPower);
        }
        
        // Any smash attempt needs this crystal to be the selected object, which OnPicked arranges
        // by walking the character here.
        if(hasExploded || GamePlayer.Instance.SelectedObject != gameObject)
        {
            return;
        }

        if(elementalPower == ElementalPower.None || elementalPower == character.elementalPower)
        {
            activeCharacter = character;
            if (character.IsInSpinjitzu()) {
                // Spinjitzu smashes at strength 10, giving a 100-unit range.
                hasExploded = true;
                StartCoroutine(DoExplode(10));
                HasTriggered = true;
            } else if(!swingMeter.Visible) {
                swingMeter.Show(true);
            }
        }
        else if (icon != null)
        {
            StartCoroutine(FadeIcon());
        }
	}

    /// <summary>
    /// Fades the icon in over iconFadeDuration, holds it for 2 seconds and fades it out, then
    /// clears HasTriggered.
    /// </summary>
    IEnumerator FadeIcon()
    {
        Debug.Log("Animating icon");

        var origColor = icon.color;
        float startTime = Time.time;
        while ((Time.time - startTime) < iconFadeDuration)
        {
            float alpha = Mathf.Clamp01((Time.time - startTime) / iconFadeDuration);
            icon.color = new Color(origColor.r, origColor.g, origColor.b, alpha);  
            yield return 0;
        }
        yield return new WaitForSeconds(2.0f);
        startTime = Time.time;
        while ((Time.time - startTime) < iconFadeDuration)
        {
            float alpha = Mathf.Clamp01((Time.time - startTime) / iconFadeDuration);
            icon.color = new Color(origColor.r, origColor.g, origColor.b, 1.0f - alpha);  
            yield return 0;
        }
        HasTriggered = false;
    }

    /// <summary>
    /// A successful click passes its amount on as the explosion strength, so amount 0.8 gives an
    /// 8-unit range in DoExplode.
    /// </summary>
    public void SwingMeterClick(bool success, float amount) {
        AnalyticsEvents.LogCrystalSmash(success);
        if (success) {
            HasTriggered = true;
            hasExploded = true;
            StartCoroutine(DoExplode(amount));
        }
        else {
            parryParticleSystem.Play();
            AudioPlayer.PlaySound("player/sword/parry", gameObject);
            HasTriggered = false;
        }
    }

	protected override void OnExit(Character character)
	{
	}
	
	#endregion


	#region Internal implementation
	
    public override void OnPicked(Character character, bool tapDown) {
        Debug.Log("OnPicked");
		if(playerIsInTriggerZone && !hasExploded && !swingMeter.Visible) {
            Debug.Log("InZone");
            if(elementalPower == ElementalPower.None || elementalPower == character.elementalPower) {
                Debug.Log("Show SwingMeter");
                // The active character is taken from the player and not from the picking
                // character, so rewards in DoExplode go to the player's ninja.
                activeCharacter = GamePlayer.Instance.Player.Character;
                swingMeter.Show(true);
            }
		}
		else
		{
			character.Controller.WalkTo(levelNode);
		}
    }
    /// <summary>
    /// Timing: an optional delay, then the pieces break, the counter and range sphere appear,
    /// damage lands after 0.5s, and the parent is removed 2s after that.
    /// </summary>
    IEnumerator DoExplode(float amount) {
        Vector3 originalPos = gameObject.transform.position;
        if(!GamePlayer.Instance.Player.Character.IsInSpinjitzu()) {
            yield return new WaitForSeconds(explosionDelay);
        }
        // Every mesh under the parent gets its own Rigidbody; Unity only lets a non-kinematic
        // Rigidbody use a MeshCollider when the collider is convex.
        MeshRenderer[] renderers = transform.parent.GetComponentsInChildren<MeshRenderer>();
        foreach(MeshRenderer r in renderers) {
            Rigidbody rb = r.gameObject.AddComponent<Rigidbody>();
            MeshCollider mb = r.gameObject.AddComponent<MeshCollider>();
            mb.convex = true;
        }

        GamePlayer.Instance.ScreenFlash.FlashAlpha(0.5f, 0.5f, Color.magenta);
        Camera.main.gameObject.GetComponent<InGameCam>().Shake(0.16f, 0.5f);
        transform.parent.gameObject.AddComponent<CollapseEFX>();

        ParticleSystem[] effects = transform.parent.GetComponentsInChildren<ParticleSystem>();
        foreach(ParticleSystem ps in effects) {
            // All other effects under the parent start, and only the light particles are stopped.
            if(ps != lightParticles) {
                ps.Play();
            }
            else {
                ps.Stop();
            }
        }

        // A token and orb are given only for a ninja character whose power matches this crystal's
        // power, so a crystal with no power gives none here.
        if(this.activeCharacter.NinjaID != 0 && elementalPower == activeCharacter.elementalPower) {
	        MinifigType ninjaType = Team.GetTypeForID(this.activeCharacter.NinjaID);
	        switch (ninjaType) {
		        case MinifigType.Cole: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/ColeOrb";
                    GameController.Instance.PlayerProfile.ColeTokens++;
					break;
				case MinifigType.Jay: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/JayOrb";
                    GameController.Instance.PlayerProfile.JayTokens++;
					break;
				case MinifigType.Kai: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/KaiOrb";
                    GameController.Instance.PlayerProfile.KaiTokens++;
					break;
				case MinifigType.Zane: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/ZaneOrb";
                    GameController.Instance.PlayerProfile.ZaneTokens++;
					break;
				case MinifigType.Nya: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/NyaOrb";
                    GameController.Instance.PlayerProfile.NyaTokens++;
					break;
				case MinifigType.Lloyd: 
					spawnTypePrefabName = "Prefabs/NinjaOrbs/Lloydrb";
                    GameController.Instance.PlayerProfile.LloydTokens++;
					break;
		        default:
			        break;
	        }
        }

        if(OnInteract != null)
        {
	        OnInteract(GameController.Instance.CurrentLevel, this);
        }

        // spawn the loot for the player...
        if (spawnTypePrefabName.Length > 0)
        {
	        StartCoroutine(SpawnObject());
        }

        AudioPlayer.PlaySound(explosionAudioEvent, gameObject);
        AudioPlayer.StopSound(humLoopAudioEvent, gameObject);

        GamePlayer.Instance.TimeBlink(0.05f);


		AnimatedNumberFX an = 
			((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/AnimatedNumberCrystalsFX"))).GetComponent<AnimatedNumberFX>();
		
        // The counter appears only during normal play; its loops add every enum value from
        // CrystalShard_earth to CrystalShard_water, so those values must stay contiguous.
        if (GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying)) {
			int numObjects = GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectsOfType(LevelNodeObjectType.CrystalShard);
			for(LevelNodeObjectType type = LevelNodeObjectType.CrystalShard_earth; type <= LevelNodeObjectType.CrystalShard_water; type++) {
				numObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectsOfType(type);
			}
			
			int numPickedObjects = GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectOfTypePicked(LevelNodeObjectType.CrystalShard);
			for(LevelNodeObjectType type = LevelNodeObjectType.CrystalShard_earth; type <= LevelNodeObjectType.CrystalShard_water; type++) {
				numPickedObjects += GameController.Instance.CurrentLevel.ChunkDB.GetNumObjectOfTypePicked(type);
			}
			// This crystal is recorded by PickupLoot only after the damage step, so it is added
			// here; 4 of 9 already picked reads "5/9".
			numPickedObjects += 1;
			
			an.SetText(
				gameObject.transform,
				numPickedObjects.ToString() + "/" + numObjects.ToString(),
				false
			);
		}
        
		rangeSphere = 
			((GameObject)GameObject.Instantiate(Resources.Load("Prefabs/FXs/RangeSphere"))).GetComponent<RangeSphere>();
		rangeSphere.transform.parent = transform;
		rangeSphere.transform.localPosition = Vector3.zero;
        float baseExplosionRange = 10;
        // The range grows with the strength: a Spinjitzu smash at 10 reaches 100 units, and a
        // meter amount of 0.5 reaches 5.
        float amountExplosion = baseExplosionRange*amount;
		rangeSphere.Show(amountExplosion, 1);
	
		int baseDamage = 500;
		int damFalloffFactor = 1;

        // Damage waits until the range sphere has had half a second on screen.
        yield return new WaitForSeconds(.5f);

        if (GameController.Instance.currentState.GetType() == typeof(GameControllerStatePlaying)) {
            foreach(AIAgent agent in GameController.Instance.CurrentLevel.Agents) {
                if(!agent.isFriend) {
                    float dist = Vector3.Distance(originalPos, agent.Character.transform.position);
                    if(dist <= amountExplosion) {
                        // The rounded distance divides the damage and is kept at least 1 to avoid
                        // dividing by zero: at 3.4 units an enemy takes 500/3 = 166, and at 0.3
                        // units it takes 500.
                        int flooredDist = Mathf.RoundToInt(dist);
                        if(flooredDist < 1) {
                            flooredDist = 1;
                        }
                        int damageDealt = baseDamage / flooredDist / damFalloffFactor;
                        agent.Character.TakeDamage(damageDealt, agent.Character.transform.position, DamageType.Explosion);
                    }
                }
            }
        }
        else {
            // Outside normal play the agents of the editor level are used, and friendly agents are
            // not skipped.
            foreach(AIAgent agent in EditorStateMachine.Instance.level.Agents) {
                float dist = Vector3.Distance(originalPos, agent.Character.transform.position);
                if(dist <= amountExplosion) {
                    int flooredDist = Mathf.RoundToInt(dist);
                    if(flooredDist < 1) {
                        flooredDist = 1;
                    }
                    int damageDealt = baseDamage / flooredDist / damFalloffFactor;
                    agent.Character.TakeDamage(damageDealt, agent.Character.transform.position, DamageType.Explosion);
                }
            }
        }

        //tell the chunk the loot was picked up...
        GamePlayer.Instance.Level.ChunkDB.PickupLoot(levelNode.ObjectTypes[0]);

        // The pieces stay visible for 2 seconds, are then hidden, and the whole parent object is
        // destroyed along with this component.
        yield return new WaitForSeconds(2f);
        foreach(MeshRenderer r in transform.parent.GetComponentsInChildren<MeshRenderer>()) {
            r.gameObject.SetActive(false);
        }
        Destroy(transform.parent.gameObject);
    }
	
    /// <summary>
    /// Picks the shard type for a level, using the secondary power about 34% of the time and the
    /// primary power otherwise.
    /// </summary>
    public static LevelNodeObjectType GetElementalPowerType(Level level)
    {
        ElementalPower power = level.PrimaryPower;

        if (UnityEngine.Random.value < 0.34f)
        {
            power = level.SecondaryPower;
        }

        switch(power)
        {
            case ElementalPower.Earth:
                return LevelNodeObjectType.CrystalShard_earth;

            case ElementalPower.Electricity:
                return LevelNodeObjectType.CrystalShard_electricity;

            case ElementalPower.Energy:
                return LevelNodeObjectType.CrystalShard_energy;

            case ElementalPower.Fire:
                return LevelNodeObjectType.CrystalShard_fire;

            case ElementalPower.Ice:
                return LevelNodeObjectType.CrystalShard_ice;

            case ElementalPower.Water:
                return LevelNodeObjectType.CrystalShard_water;

            // Both None and any power not listed map to the plain CrystalShard type, which has no
            // elemental requirement.
            case ElementalPower.None:
            default:
                return LevelNodeObjectType.CrystalShard;
        }
    }
	#endregion

}
