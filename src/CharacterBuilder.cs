/*
 * Builds minifig characters from a CSV text asset and composed decal textures. The static
 * constructor turns each data row into a MinifigDefinition and files its id under enemies or
 * ninjas. ConfigureMinifig looks up a definition, and ConfigureTexture composes one 512x512
 * texture and caches it per definition id. ConfigureCharacter then attaches hair, helmet and
 * weapon prefabs that sample that texture. Cached textures that get replaced are parked in
 * excessTextures until a whole-cache cleanup destroys them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using UnityEngine.UI;

internal class CharacterBuilder {
	/// <summary>
	/// Pixel rectangles inside the 512x512 composite, measured from its lower-left corner as
	/// SetPixels32 does. Each decal asset is written into its block at exactly this size.
	/// </summary>
	private const int faceOffsetX = 10;
	private const int faceOffsetY = 126;
	private const int faceWidth = 248;
	private const int faceHeight = 148;

	private const int torsoOffsetX = 6;
	private const int torsoOffsetY = 284;
	private const int torsoWidth = 498;
	private const int torsoHeight = 213;

	private const int pelvisOffsetX = 11;
	private const int pelvisOffsetY = 21;
	private const int pelvisWidth = 337;
	private const int pelvisHeight = 95;

	private const int legsOffsetX = 263;
	private const int legsOffsetY = 74;
	private const int legsWidth = 242;
	private const int legsHeight = 195;

	private const int colorSlotsOffsetX = 353;
	private const int colorSlotsOffsetY = 23;
	private const int colorSlotsWidth = 153;
	private const int colorSlotsHeight = 41;

	/// <summary>
	/// Color swatches are 14-pixel squares on a 19-pixel pitch, eight per row, starting at (355,
	/// 47) and moving down one pitch per row.
	/// </summary>
	private const int colorSlotCount = 16;
	private const int colorSlotSize = 14;
	private const int colorSlotOffsetX = 355;
	private const int colorSlotOffsetY = 47;
	private const int colorSlotOffset = 19;

	/// <summary>
	/// Filled once by the static constructor and keyed by the CSV id. ConfigureMinifig and
	/// RenderToImage index it directly.
	/// </summary>
	public static Dictionary<int, MinifigDefinition> minifigDefinitions = new Dictionary<int, MinifigDefinition>();
	public static List<int> ninjas = new List<int>();
	/// <summary>
	/// Enemy ids by type, then by class. A later row with the same pair overwrites the earlier id.
	/// </summary>
	public static Dictionary<MinifigType, Dictionary<MinifigClass, int>> enemies = new Dictionary<MinifigType, Dictionary<MinifigClass, int>>();
	/// <summary>
	/// Indexed by the integer value of WeaponType, so this order must follow the enum.
	/// </summary>
	public static List<string> weaponModels = new List<string> { string.Empty, "Weapons/Katana", "Weapons/Shuriken", "Weapons/Nunchuck", "Weapons/Scythe", "Weapons/Axe", "Weapons/Staff" };
	/// <summary>
	/// Caches keyed by definition id. The ConfigureTexture overloads fill them and the Cleanup
	/// methods destroy their textures.
	/// </summary>
	public static Dictionary<int, Texture2D> menuCharacterTextures = new Dictionary<int, Texture2D>();
	public static Dictionary<int, Texture2D> inGameCharacterTextures = new Dictionary<int, Texture2D>();
	public static List<Texture2D> excessTextures = new List<Texture2D>();

	/// <summary>
	/// Runs on first use of the class. Any exception here, such as a missing asset, a short row or
	/// a duplicate id, leaves CharacterBuilder unusable.
	/// </summary>
	static CharacterBuilder() {
		var textAsset = Resources.Load("minifigs") as TextAsset;

		using (var reader = new StringReader(textAsset.text)) {
			string line;

			while ((line = reader.ReadLine()) != null) {
				var values = line.Split(',');
				int id;

				// Rows whose first field is not an integer, such as a header, are skipped. Every
				// other row needs at least 15 fields, because indices up to 14 are read.
				if (!int.TryParse(values[0], out id)) {
					continue;
				}

				int sku = 0;

				int.TryParse(values[1], out sku);

				MinifigType type = MinifigType.None;

				// Enum.IsDefined is case-sensitive here. Unknown names fall back to None, or to
				// Earth for the elemental power.
				if (System.Enum.IsDefined(typeof(MinifigType), values[2])) {
					type = (MinifigType)System.Enum.Parse(typeof(MinifigType), values[2]);
				}

				MinifigClass minifigClass = MinifigClass.None;

				if (System.Enum.IsDefined(typeof(MinifigClass), values[3])) {
					minifigClass = (MinifigClass)System.Enum.Parse(typeof(MinifigClass), values[3]);
				}

				WeaponType weapon = WeaponType.None;

				if (System.Enum.IsDefined(typeof(WeaponType), values[13])) {
					weapon = (WeaponType)System.Enum.Parse(typeof(WeaponType), values[13]);
				}

				ElementalPower elementalPower = ElementalPower.Earth;

				if (System.Enum.IsDefined(typeof(ElementalPower), values[14])) {
					elementalPower = (ElementalPower)System.Enum.Parse(typeof(ElementalPower), values[14]);
				}

				// colors is never set from the CSV, so ConfigureTexture draws no swatches for
				// these definitions. Only the exact text TRUE counts as true.
				var minifigDefinition = new MinifigDefinition {
					id = id,
					sku = sku,
					type = type,
					minifigClass = minifigClass,
					hairModel = values[4],
					helmetModel = values[5],
					helmetReplacesHead = values[6] == "TRUE",
					helmetHidesHair = values[7] == "TRUE",
					colorSlots = values[8],
					faceDecal = values[9],
					legDecal = values[10],
					pelvisDecal = values[11],
					torsoDecal = values[12],
					weapon = weapon,
					elementalPower = elementalPower,
				};

				// Add throws on a repeated id.
				minifigDefinitions.Add(id, minifigDefinition);

				// Every type IsEnemy does not list, None included, goes to ninjas in file order.
				if (IsEnemy(type)) {
					if (!enemies.ContainsKey(type)) {
						enemies[type] = new Dictionary<MinifigClass, int>();
					}

					enemies[type][minifigClass] = id;
				} else {
					ninjas.Add(id);
				}
			}
		}

		Resources.UnloadAsset(textAsset);
	}

	/// <summary>
	/// Also destroys every parked excess texture. Because that list is shared with the in-game
	/// cache, this frees textures displaced from either cache.
	/// </summary>
	public static void CleanupMenuCharacterTextures() {
		foreach (var texture in menuCharacterTextures.Values) {
			Object.Destroy(texture);
		}

		menuCharacterTextures.Clear();

		foreach (var texture in excessTextures) {
			Object.Destroy(texture);
		}

		excessTextures.Clear();
	}

	public static void CleanupMenuCharacterTexture(int ninjaID) {
		if (menuCharacterTextures.ContainsKey(ninjaID)) {
			Object.Destroy(menuCharacterTextures[ninjaID]);
			menuCharacterTextures.Remove(ninjaID);
		}
	}

	public static void CleanupInGameCharacterTextures() {
		foreach (var texture in inGameCharacterTextures.Values) {
			Object.Destroy(texture);
		}

		inGameCharacterTextures.Clear();

		foreach (var texture in excessTextures) {
			Object.Destroy(texture);
		}

		excessTextures.Clear();
	}

	public static void CleanupInGameCharacterTexture(int ninjaID) {
		if (inGameCharacterTextures.ContainsKey(ninjaID)) {
			Object.Destroy(inGameCharacterTextures[ninjaID]);
			inGameCharacterTextures.Remove(ninjaID);
		}
	}

	/// <summary>
	/// Only these four types count as enemies.
	/// </summary>
	public static bool IsEnemy(MinifigType type) {
		switch (type) {
			case MinifigType.Constrictai:
			case MinifigType.Fangpyre:
			case MinifigType.Hynobrai:
			case MinifigType.Venomari:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// After composing, the texture becomes the cached in-game texture for def.id. An older texture
	/// under that id may still be on another character's materials, so it is parked rather than
	/// destroyed.
	/// </summary>
	public static Texture2D ConfigureTexture(Character character, MinifigDefinition def) {
    var m = ConfigureTexture(character.bodyparts, def.faceDecal, def.torsoDecal, def.pelvisDecal, def.legDecal, def.colorSlots, def.colors);

		if (inGameCharacterTextures.ContainsKey(def.id)) {
			excessTextures.Add(inGameCharacterTextures[def.id]);
			inGameCharacterTextures.Remove(def.id);
		}

		inGameCharacterTextures.Add(def.id, m);
		return m;
	}

	/// <summary>
	/// First destroys the texture this menu character last received, found through its previous
	/// ninjaID. It then caches the new texture under def.id, parking any other texture already
	/// there.
	/// </summary>
	public static Texture2D ConfigureTexture(MenuCharacter character, MinifigDefinition def) {
		if (menuCharacterTextures.ContainsKey(character.ninjaID)) {
			CleanupMenuCharacterTexture(character.ninjaID);
		}
    var m = ConfigureTexture(character.bodyparts, def.faceDecal, def.torsoDecal, def.pelvisDecal, def.legDecal, def.colorSlots, def.colors);

		if (menuCharacterTextures.ContainsKey(def.id)) {
			excessTextures.Add(menuCharacterTextures[def.id]);
			menuCharacterTextures.Remove(def.id);
		}

		menuCharacterTextures.Add(def.id, m);
		return m;
	}

	/// <summary>
	/// Fills the texture with transparent red, then stamps the four body decals, the optional
	/// color-slot decal and one swatch per color. Finally it binds the texture as _DecalAsset on
	/// every body part. The returned texture is the same object the callers cache.
	/// </summary>
	public static Texture2D ConfigureTexture(GameObject[] bodyparts, string faceTextureName, string torsoTextureName, string pelvisTextureName, string legsTextureName, string colorsTextureName, Color32[] colors) {
		var texture = new Texture2D(512, 512, TextureFormat.RGBA32, true);
		var baseColors = new Color32[262144];

		for (int i = 0; i < 262144; ++i) {
			// Set baseColor to transparent red
			baseColors[i] = new Color32(255, 0, 0, 0);
		}

		texture.SetPixels32(baseColors);

    // A missing decal leaves its block transparent red. Each loaded decal is unloaded as soon as
    // its pixels are copied.
    Texture2D faceTexture = Resources.Load (Paths.characterTextureBasePath + faceTextureName) as Texture2D;
    if (faceTexture) {
      texture.SetPixels32 (faceOffsetX, faceOffsetY, faceWidth, faceHeight, faceTexture.GetPixels32 ());
      Resources.UnloadAsset (faceTexture);
    }

		Texture2D torsoTexture = Resources.Load (Paths.characterTextureBasePath + torsoTextureName) as Texture2D;
    if (torsoTexture) {
  		texture.SetPixels32 (torsoOffsetX, torsoOffsetY, torsoWidth, torsoHeight, torsoTexture.GetPixels32 ());
  		Resources.UnloadAsset (torsoTexture);
    }

		Texture2D pelvisTexture = Resources.Load (Paths.characterTextureBasePath + pelvisTextureName) as Texture2D;
    if (pelvisTexture) {
  		texture.SetPixels32 (pelvisOffsetX, pelvisOffsetY, pelvisWidth, pelvisHeight, pelvisTexture.GetPixels32 ());
  		Resources.UnloadAsset (pelvisTexture);
    }

		Texture2D legsTexture = Resources.Load (Paths.characterTextureBasePath + legsTextureName) as Texture2D;
    if (legsTexture) {
  		texture.SetPixels32 (legsOffsetX, legsOffsetY, legsWidth, legsHeight, legsTexture.GetPixels32 ());
  		Resources.UnloadAsset (legsTexture);
    }

		if (!string.IsNullOrEmpty(colorsTextureName)) {
      Texture2D colorsTexture = Resources.Load (Paths.characterTextureBasePath + colorsTextureName) as Texture2D;
      if (colorsTexture) {
      texture.SetPixels32 (colorSlotsOffsetX, colorSlotsOffsetY, colorSlotsWidth, colorSlotsHeight, colorsTexture.GetPixels32 ());
      Resources.UnloadAsset (colorsTexture);
    }
  }

		// Swatch i lands at column i % 8 and row i / 8. For i = 9 that gives x = 355 + 19 = 374
		// and y = 47 - 19 = 28.
		if (colors != null) {
			for (int i = 0; i < colors.Length; ++i) {
				var blackSquare = new Color32[colorSlotSize * colorSlotSize];

				for (int j = 0; j < colorSlotSize * colorSlotSize; ++j) {
					blackSquare[j] = colors[i];
				}

				texture.SetPixels32(colorSlotOffsetX + ((i % 8) * colorSlotOffset), colorSlotOffsetY - ((i / 8) * colorSlotOffset), colorSlotSize, colorSlotSize, blackSquare);
			}
		}

		// Builds the mipmaps and drops the CPU-side copy, so this texture takes no further
		// SetPixels32 calls.
		texture.Apply(true, true);

		for (int i = 0; i < bodyparts.Length; i++) {
			var renderer = bodyparts[i].GetComponent<Renderer>();
			renderer.material.SetTexture("_DecalAsset", texture);
		}

    return texture;
	}

	/// <summary>
	/// Destroys the old hair and helmet, rebuilds the attachments, then refreshes the character's
	/// renderer list. Passing useHelmet false sends no helmet name, which also reactivates the
	/// first body part.
	/// </summary>
	public static void ConfigureCharacter(Character character, MinifigDefinition def, Texture2D characterTexture, bool useHelmet = true, bool optimize = true) {
		if (character.hairGameObject != null) {
			Object.Destroy(character.hairGameObject);
		}

		if (character.helmetGameObject != null) {
			Object.Destroy(character.helmetGameObject);
		}

		ConfigureCharacter(character.bodyparts, character.headTransform, ref character.swordTransform, def.hairModel, useHelmet ? def.helmetModel : null, def.helmetHidesHair, def.helmetReplacesHead, def.weapon, characterTexture, out character.hairGameObject, out character.helmetGameObject, out character.weaponGameObject);

    character.RefreshMeshRenderers();
	}

	/// <summary>
	/// Recording def.id as ninjaID lets the next menu ConfigureTexture call find and destroy this
	/// character's old texture.
	/// </summary>
	public static void ConfigureCharacter(MenuCharacter character, MinifigDefinition def, Texture2D characterTexture, bool useHelmet = true) {
		if (character.hairGameObject != null) {
			Object.Destroy(character.hairGameObject);
		}

		if (character.helmetGameObject != null) {
			Object.Destroy(character.helmetGameObject);
		}

		ConfigureCharacter(character.bodyparts, character.headTransform, ref character.swordTransform, def.hairModel, useHelmet ? def.helmetModel : null, def.helmetHidesHair, def.helmetReplacesHead, def.weapon, characterTexture, out character.hairGameObject, out character.helmetGameObject, out character.weaponGameObject);
		character.ninjaID = def.id;
	}

	/// <summary>
	/// Always assigns all three out parameters, using null when nothing was created. When a weapon
	/// is spawned, swordTransform is replaced through ref, so the caller's field follows the new
	/// weapon.
	/// </summary>
	private static void ConfigureCharacter(GameObject[] bodyparts, Transform headTransform, ref Transform swordTransform, string hairModelName, string helmetModelName, bool helmetHidesHair, bool helmetReplacesHead, WeaponType weaponType, Texture2D characterTexture, out GameObject hairGameObject, out GameObject helmetGameObject, out GameObject weaponGameObject) {
		var helmetChild = headTransform.Find("NinjaHelmet");

		if (helmetChild) {
			Object.Destroy(helmetChild.gameObject);
		}

		// Hair appears when a hair name exists and either there is no helmet or the helmet leaves
		// the hair visible.
		if (!string.IsNullOrEmpty(hairModelName) && (string.IsNullOrEmpty(helmetModelName) || !helmetHidesHair)) {
      var hairModel = Resources.Load (Paths.characterPrefabBasePath + hairModelName) as GameObject;
			hairGameObject = Object.Instantiate(hairModel);
			hairGameObject.transform.SetParent(headTransform, false);

			// Only materials with a _MapUV1 slot receive the composed texture.
			foreach (var hairRenderer in hairGameObject.GetComponentsInChildren<Renderer>()) {
				if (hairRenderer.material.HasProperty("_MapUV1")) {
					hairRenderer.material.SetTexture("_MapUV1", characterTexture);
				}
			}

			hairGameObject.SetLayerRecursivly(headTransform.gameObject.layer);
		}
		else {
			hairGameObject = null;
		}

		if (!string.IsNullOrEmpty(helmetModelName)) {
			// The first body part is hidden only when the helmet replaces the head, and the else
			// branch shows it again.
			bodyparts[0].SetActive(!helmetReplacesHead);
      var helmetModel = Resources.Load (Paths.characterPrefabBasePath + helmetModelName) as GameObject;
			helmetGameObject = Object.Instantiate(helmetModel);
			helmetGameObject.transform.SetParent(headTransform, false);

			foreach (var helmetRenderer in helmetGameObject.GetComponentsInChildren<Renderer>()) {
				if (helmetRenderer.material.HasProperty("_MapUV1")) {
					helmetRenderer.material.SetTexture("_MapUV1", characterTexture);
				}
			}

			helmetGameObject.SetLayerRecursivly(headTransform.gameObject.layer);
		}
		else {
			bodyparts[0].SetActive(true);
			helmetGameObject = null;
		}

		// With no weapon, the existing sword object is left untouched.
		if (weaponType != WeaponType.None) {
      var weaponModel = Resources.Load (Paths.characterPrefabBasePath + weaponModels[(int)weaponType]) as GameObject;
      weaponGameObject = Object.Instantiate (weaponModel);
			// The new weapon takes the old sword's parent and local pose. The old object is
			// destroyed, which Unity defers to the end of the frame.
			var parent = swordTransform.parent;
			var localPosition = swordTransform.localPosition;
			var localRotation = swordTransform.localRotation;

			Object.Destroy(swordTransform.gameObject);

			weaponGameObject.transform.parent = parent;
			swordTransform = weaponGameObject.transform;
			weaponGameObject.transform.localPosition = localPosition;
			weaponGameObject.transform.localRotation = localRotation;

			foreach (var weaponRenderer in weaponGameObject.GetComponentsInChildren<Renderer>()) {
				if (weaponRenderer.material.HasProperty("_MapUV1")) {
					weaponRenderer.material.SetTexture("_MapUV1", characterTexture);
				}
			}

			weaponGameObject.SetLayerRecursivly(headTransform.gameObject.layer);
		}
		else {
			weaponGameObject = null;
		}
	}

	/// <summary>
	/// Id 0 selects the player's profile definition when a GameController exists. Any other id must
	/// be in minifigDefinitions, or the indexer throws. The texture is composed first because the
	/// attachments need it.
	/// </summary>
	public static void ConfigureMinifig(Character character, int id, bool optimize = true) {
		MinifigDefinition minifigDefinition;

		if (id == 0 && GameController.Instance) {
			minifigDefinition = GameController.Instance.PlayerProfile.GetMinifigDefinition();
		}
		else {
			minifigDefinition = minifigDefinitions[id];
		}

    var characterTexture = ConfigureTexture(character, minifigDefinition);

		ConfigureCharacter(character, minifigDefinition, characterTexture, true, optimize);

		character.elementalPower = minifigDefinition.elementalPower;
		character.NinjaID = id;
	}

	public static void ConfigureMinifig(MenuCharacter character, int id) {
		MinifigDefinition minifigDefinition;

		if (id == 0 && GameController.Instance) {
			minifigDefinition = GameController.Instance.PlayerProfile.GetMinifigDefinition();
		}
		else {
			minifigDefinition = minifigDefinitions[id];
		}

    var characterTexutre = ConfigureTexture(character, minifigDefinition);
		ConfigureCharacter(character, minifigDefinition, characterTexutre, true);
	}

	/// <summary>
	/// Spawns a menu character, renders it once through targetCamera into a new RenderTexture sized
	/// to the image on screen, and hands that texture to targetImage. Fog is turned off only for
	/// that render. Id 0 requires GameController.Instance.
	/// </summary>
	public static void RenderToImage(RawImage targetImage, CanvasScaler scaler, Camera targetCamera, Transform parent, int ninjaID = 0) {
		var menuCharacterGameObject = (GameObject)(Object)Object.Instantiate(Resources.Load("Prefabs/GUI/CharacterCreation/MenuCharacter"));
		var menuCharacter = menuCharacterGameObject.GetComponent<MenuCharacter>();
		var characterDefinition = ninjaID == 0 ? GameController.Instance.PlayerProfile.GetMinifigDefinition() : minifigDefinitions[ninjaID];
		var characterTexutre = ConfigureTexture(menuCharacter, characterDefinition);
		ConfigureCharacter(menuCharacter, characterDefinition, characterTexutre, true);
		menuCharacterGameObject.transform.SetParent(parent, false);

		bool originalFog = RenderSettings.fog;
		RenderSettings.fog = false;

		var rewardsCanvasScaler = new Vector2(scaler.referenceResolution.x / Screen.width, scaler.referenceResolution.y / Screen.height);
		// Width is the image's share of the reference width, and height is its height-to-width
		// ratio. With a 1920 reference width, a 1280-wide screen and a 400x300 image, 400/1920 ×
		// 1280 gives 266.7, and × 0.75 gives 200, so the texture is 266x200.
		var rewardImageWidth = (targetImage.rectTransform.sizeDelta.x / scaler.referenceResolution.x);
		var rewardImageHeight = (targetImage.rectTransform.sizeDelta.y / targetImage.rectTransform.sizeDelta.x);
		var rewardScreenWidth = Screen.width * rewardImageWidth;
		var rewardScreenHeight = Screen.width * rewardImageWidth * rewardImageHeight;

		var characterRenderTexture = new RenderTexture((int)rewardScreenWidth, (int)rewardScreenHeight, 24, RenderTextureFormat.ARGB32);
		// The camera draws into the texture for this single Render call and is then detached and
		// switched off. The image keeps the captured frame.
		targetCamera.targetTexture = characterRenderTexture;

		targetCamera.Render();

		targetCamera.targetTexture = null;

		targetCamera.gameObject.SetActive(false);

		targetImage.texture = characterRenderTexture;

		RenderSettings.fog = originalFog;

		Object.Destroy(menuCharacterGameObject);

		menuCharacterGameObject.SetActive(false);
	}

	/// <summary>
	/// Merges every SkinnedMeshRenderer under compositeGameObject, except the first one under
	/// swordTransform, into one renderer added to compositeGameObject. The source objects are
	/// destroyed. At least one part must remain, since the first part supplies the material and the
	/// bind-pose parent.
	/// </summary>
	public static void Optimize(GameObject compositeGameObject, GameObject swordTransform) {
    var skinnedMeshRenderers = new List<SkinnedMeshRenderer>(compositeGameObject.GetComponentsInChildren<SkinnedMeshRenderer>());
		var characterSkinnedMeshRenderer = swordTransform.GetComponentInChildren<SkinnedMeshRenderer>();

		skinnedMeshRenderers.Remove(characterSkinnedMeshRenderer);

		// Gather information from the parts
		var bones = new List<Transform>();
		var boneWeights = new List<BoneWeight>();
		var combine = new List<CombineInstance>();

		// All parts share the same material.
		var material = skinnedMeshRenderers[0].material;

		int numVerts = 0;

		foreach (var skinnedMeshRenderer in skinnedMeshRenderers) {
			numVerts += skinnedMeshRenderer.sharedMesh.subMeshCount;
		}

		int boneOffset = 0;

		// Each part's bone indices are shifted by the count of bones already gathered. If the
		// first part has 10 bones, a second part's index 2 becomes 12, which matches its slot in
		// the concatenated bones array.
		for (int i = 0; i < skinnedMeshRenderers.Count; ++i) {
			var skinnedMeshRenderer = skinnedMeshRenderers[i];

			var meshBoneWeights = skinnedMeshRenderer.sharedMesh.boneWeights;

			foreach (var boneWeight in meshBoneWeights) {
				var boneWeightCopy = boneWeight;
				boneWeightCopy.boneIndex0 += boneOffset;
				boneWeightCopy.boneIndex1 += boneOffset;
				boneWeightCopy.boneIndex2 += boneOffset;
				boneWeightCopy.boneIndex3 += boneOffset;
				boneWeights.Add(boneWeightCopy);
			}

			boneOffset += skinnedMeshRenderer.bones.Length;

			foreach (var bone in skinnedMeshRenderer.bones) {
				bones.Add(bone);
			}

			var combineInstance = new CombineInstance();
			combineInstance.mesh = skinnedMeshRenderer.sharedMesh;
			combineInstance.transform = Matrix4x4.identity;
			combine.Add(combineInstance);

			// Destroy is deferred, so the parts' transforms are still readable when the bind poses
			// are built below.
			GameObject.Destroy(skinnedMeshRenderer.gameObject);
		}

		var bindposes = new List<Matrix4x4>();

		// Each bind pose maps from the space of the first part's parent into the bone's local
		// space.
		for (int i = 0; i < bones.Count; ++i) {
			Matrix4x4 test = bones[i].worldToLocalMatrix * skinnedMeshRenderers[0].transform.parent.localToWorldMatrix;
			bindposes.Add(test);
		}

		var SMR = compositeGameObject.AddComponent<SkinnedMeshRenderer>();

		SMR.sharedMesh = new Mesh();
		// Merging submeshes gives one submesh for the single shared material. The identity
		// matrices keep each part's vertices in its own mesh space.
		SMR.sharedMesh.CombineMeshes(combine.ToArray(), true, true);

		// Re-purpose an existing material, maintaining the link to shared assets
		SMR.sharedMaterial = material;

		SMR.bones = bones.ToArray();
		SMR.sharedMesh.boneWeights = boneWeights.ToArray();
		SMR.sharedMesh.bindposes = bindposes.ToArray();

		SMR.sharedMesh.RecalculateBounds();
	}
}
