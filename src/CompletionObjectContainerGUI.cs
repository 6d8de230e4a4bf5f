/*
 * Shows one completion icon for an object type and marks it as failed when the object was not
 * completed. Awake hides every image and prepares a half-transparent copy of the crystal image's
 * material, and SetCompleted turns on the matching image and the not-found marker.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompletionObjectContainerGUI : MonoBehaviour {
	public GameObject root;
	public Image imageCrystal;
	public Image imageCrystalEarth;
	public Image imageCrystalFire;
	public Image imageCrystalIce;
	public Image imageCrystalElectricity;
	public Image imageCrystalEnergy;
	public Image imageCrystalWater;
	public Image imageChestWood;
	public Image imageChestSilver;
	public Image imageChestGold;
	public Image imageNotFound;
	private Material failedMaterial;
	
	void Awake() {
		// The material is copied before tinting, so the material the images started with is not
		// altered.
		failedMaterial = new Material(imageCrystal.material);
		failedMaterial.color = new Color(1.0f,1.0f,1.0f,0.5f);
		imageCrystal.enabled = false;
		imageCrystalEarth.enabled = false;
		imageCrystalFire.enabled = false;
		imageCrystalIce.enabled = false;
		imageCrystalElectricity.enabled = false;
		imageCrystalEnergy.enabled = false;
		imageCrystalWater.enabled = false;
		imageChestWood.enabled = false;
		imageChestSilver.enabled = false;
		imageChestGold.enabled = false;
		imageNotFound.enabled = false;
	}
	
	/// <summary>
	/// Each test matches at most one image, so one icon is enabled per call. For example,
	/// (ChestWood, false) shows the wood chest with the faded material plus the not-found image.
	/// </summary>
	public void SetCompleted(CompletionObjectType type, bool completed) {
		if (type == CompletionObjectType.Crystal)
			imageCrystal.enabled = true;
		if (type == CompletionObjectType.CrystalEarth)
			imageCrystalEarth.enabled = true;
		if (type == CompletionObjectType.CrystalFire)
			imageCrystalFire.enabled = true;
		if (type == CompletionObjectType.CrystalIce)
			imageCrystalIce.enabled = true;
		if (type == CompletionObjectType.CrystalElectricity)
			imageCrystalElectricity.enabled = true;
		if (type == CompletionObjectType.CrystalEnergy)
			imageCrystalEnergy.enabled = true;
		if (type == CompletionObjectType.CrystalWater)
			imageCrystalWater.enabled = true;
		if (type == CompletionObjectType.ChestWood)
			imageChestWood.enabled = true;
		if (type == CompletionObjectType.ChestSilver)
			imageChestSilver.enabled = true;
		if (type == CompletionObjectType.ChestGold)
			imageChestGold.enabled = true;
		
		imageNotFound.enabled = !completed;
		// The faded material goes to the seven crystal images and the wood chest, whichever of
		// them is showing.
		if (!completed)
		{
			imageCrystal.material = failedMaterial;
			imageCrystalEarth.material = failedMaterial;
			imageCrystalFire.material = failedMaterial;
			imageCrystalIce.material = failedMaterial;
			imageCrystalElectricity.material = failedMaterial;
			imageCrystalEnergy.material = failedMaterial;
			imageCrystalWater.material = failedMaterial;
			imageChestWood.material = failedMaterial;
		}
	}
}
