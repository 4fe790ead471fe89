/*
 * Holds the character prefabs for the whole session and stores the selected index in PlayerPrefs,
 * which GameManager reads to spawn the player.
 */
using UnityEngine;

public class CharacterManager : MonoBehaviour
{

    static public  CharacterManager Instance;

    public static readonly string CURRENT_CHARACTER_KEY = "WELLAZO_CURRENT_CHARACTER";

    public GameObject[] characters;



    public int CurrentCharacterIndex
    {
        
        // Returns 0, the first prefab, when nothing has been saved; the value must be a valid
        // index into characters.
        get { return PlayerPrefs.GetInt(CURRENT_CHARACTER_KEY, 0); }

        set
        {
            PlayerPrefs.SetInt(CURRENT_CHARACTER_KEY,value);
            PlayerPrefs.Save();
        }
    }

	void Awake () {
		// Any later copy is destroyed at once, so only the first instance persists.
		if(Instance){

            DestroyImmediate(gameObject);
		}
        else{
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
	}
	
}
