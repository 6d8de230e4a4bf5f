/*
 * Spawns a row of every enemy minifig variant, a row of all ninjas three units in front of it
 * along negative z, and the locally saved player's character six units back, each built from its
 * definition with CharacterBuilder. For every character the texture is configured first and then
 * passed, with useHelmet, to ConfigureCharacter.
 */
using UnityEngine;
using System.Collections.Generic;

public class MinifigTest : MonoBehaviour
{
	public MenuCharacter menuCharacterPrefab;

    /// <summary>
    /// Passed to every ConfigureCharacter call, so one switch sets helmets for all spawned
    /// characters.
    /// </summary>
    public bool useHelmet = true;

	// Use this for initialization
	void Start() 
    {
        // Each character is placed one unit further along x; count is post-incremented, so the
        // first sits at x = 0, the third at x = 2.
        int count = 0;

        // Each enemy entry maps MinifigClass to a definition ID, and both levels are walked so
        // every class of every enemy is spawned.
        foreach (Dictionary<MinifigClass, int> enemyDictionary in CharacterBuilder.enemies.Values)
        {
            foreach (int minifigDefinitionID in enemyDictionary.Values)
            {
                MenuCharacter menuCharacter = Instantiate(menuCharacterPrefab.gameObject).GetComponent<MenuCharacter>();
                menuCharacter.transform.localPosition = count++ * Vector3.right;
                MinifigDefinition enemyDefinition = CharacterBuilder.minifigDefinitions[minifigDefinitionID];
                Texture2D enemyTexture = CharacterBuilder.ConfigureTexture(menuCharacter, enemyDefinition);
                CharacterBuilder.ConfigureCharacter(menuCharacter, enemyDefinition, enemyTexture, useHelmet);
            }
        }

        // Reset so the ninja row also starts at x = 0.
        count = 0;

        foreach (int minifigDefinitionID in CharacterBuilder.ninjas)
        {
            MenuCharacter menuCharacter = Instantiate(menuCharacterPrefab.gameObject).GetComponent<MenuCharacter>();
            // For example the second ninja lands at (1, 0, -3).
            menuCharacter.transform.localPosition = count++ * Vector3.right + Vector3.forward * -3;
            MinifigDefinition enemyDefinition = CharacterBuilder.minifigDefinitions[minifigDefinitionID];
            Texture2D enemyTexture = CharacterBuilder.ConfigureTexture(menuCharacter, enemyDefinition);
			CharacterBuilder.ConfigureCharacter(menuCharacter, enemyDefinition, enemyTexture, useHelmet);
        }

        // A new profile filled by LoadLocal supplies the player's minifig definition instead of
        // GameController's profile.
        PlayerProfile profile = new PlayerProfile();
        profile.LoadLocal();

        MenuCharacter playerCharacter = Instantiate(menuCharacterPrefab.gameObject).GetComponent<MenuCharacter>();
        playerCharacter.transform.localPosition = Vector3.forward * -6;

        MinifigDefinition minifigDefinition = profile.GetMinifigDefinition();
        Texture2D playerTexture = CharacterBuilder.ConfigureTexture(playerCharacter, minifigDefinition);
		CharacterBuilder.ConfigureCharacter(playerCharacter, minifigDefinition, playerTexture, useHelmet);
	}
	
	// Update is called once per frame
	void Update() 
    {
	}
}
