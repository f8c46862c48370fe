/*
 * Builds the fixed stat tables for guns, items and characters, pairing each entry with a sprite or
 * GameObject assigned in the Inspector. Each Initialize method sizes its array from the matching
 * Inspector array and then fills fixed slots by hand. The Inspector arrays must therefore hold at
 * least as many entries as the slots written, and any extra entries stay null. The gun, item and
 * character arrays are hidden from the Inspector and are filled by these methods.
 */
using UnityEngine;
using DefendersOfShrine;
using CodeStage.AntiCheat.ObscuredTypes;

public class GameEditor : MonoBehaviour {

	public Sprite[] gunShape;
	public Sprite[] itemShape;

	[HideInInspector]
	public Gun[] gun;

	[HideInInspector]
	public Item[] item;

	[HideInInspector]
	public Character[] character;

	public GameObject[] characterObject;

	#region InitializeGuns
	/// <summary>
	/// Writes slots 0 to 12, so gunShape needs at least 13 sprites. Each gun gets a name, a
	/// GunType, its sprite, three four-entry int arrays, an int equal to its slot, and a float.
	/// That float is 0 for every Pistole gun here and positive for the others.
	/// </summary>
	protected void InitializeGuns (){

		gun = new Gun[gunShape.Length];
	
		// colt
		gun [0] = new Gun ("NormalColt", GunType.Pistole , gunShape [0],
			new int[4]{ 28, 32, 36, 40 }, new int[4]{ 15, 18, 20, 22 }, new int[4]{ 0, 20, 50, 120 },
			0 , 0f);

		// AK
		gun [1] = new Gun ("Rifle", GunType.Rifle , gunShape [1],
			new int[4]{ 66, 76, 82, 94 }, new int[4]{ 10, 14, 17, 18 }, new int[4]{ 45, 75, 120, 220 },
			1, 0.1f);
		// NormalM4
		gun [2] = new Gun ("NormalM4", GunType.Rifle , gunShape [2],
			new int[4]{ 50, 66, 77, 85 }, new int[4]{ 14, 18, 20, 22 }, new int[4]{100, 150, 200, 400},
			2 , 0.1f);

		// silah karakhare
		gun [3] = new Gun ("UltraPistol", GunType.Pistole , gunShape [3],
			new int[4]{ 30, 40, 50, 55 }, new int[4]{ 24, 30, 36, 42}, new int[4]{180, 300, 500, 630},
			3 , 0f);
		
		// M4
		gun [4] = new Gun ("UltraM4", GunType.Rifle , gunShape [4],
			new int[4]{ 52, 68, 82, 90 }, new int[4]{ 20, 26, 29, 32}, new int[4]{220, 320, 440, 550},
			4 , 0.09f);
		
		// karakhareye tala
		gun [5] = new Gun ("GoldPistol", GunType.Pistole , gunShape [5],
			new int[4]{ 32, 45, 55, 65 }, new int[4]{ 45, 55, 53, 58}, new int[4]{500, 1000, 1000, 1300},
			5 , 0f);
		
		// talayee
		gun [6] = new Gun ("GoldM4", GunType.Rifle , gunShape [6],
			new int[4]{ 55, 68, 80, 90 }, new int[4]{ 24, 28, 32, 35 },new int[4]{1000, 1400, 2000, 2500},
			6 , 0.08f);
		
		// Uzi
		gun [7] = new Gun ("Uzi", GunType.Uzi , gunShape [7],
			new int[4]{ 105, 130, 145, 160 }, new int[4]{ 15, 20, 24, 27},new int[4]{1850, 1200, 2750, 3200},
			7, 0.06f);

		// Mugnom
		gun [8] = new Gun ("Mugnom", GunType.Pistole , gunShape [8],
			new int[4]{ 25, 30, 38, 46 }, new int[4]{ 120, 135, 145, 150},new int[4]{2800, 3200, 3600, 4200},
			8 , 0f);

		// SuperRifle
		gun [9] = new Gun ("SuperRifle", GunType.Rifle , gunShape [9],
			new int[4]{ 42, 52, 68, 90 }, new int[4]{ 45, 49, 51, 53},new int[4]{2200, 3600, 4500, 5500},
			9 , 0.06f);

		// J3
		gun [10] = new Gun ("J3", GunType.Rifle , gunShape [10],
			new int[4]{ 70, 80, 94, 114 }, new int[4]{ 47, 51, 54, 58},new int[4]{3000, 4700, 5500, 6500},
			10 , 0.05f);

		// Ragbar
		gun [11] = new Gun ("Ragbar", GunType.Rifle , gunShape [11],
			new int[4]{ 110, 140, 180, 210 }, new int[4]{ 50, 60, 70, 75},new int[4]{3200, 4100, 6120, 7200},
			11, 0.04f);

		// Troll
		gun [12] = new Gun ("Troll", GunType.Rifle , gunShape [12],
			new int[4]{ 120, 160, 200, 220 }, new int[4]{ 55, 65,75,80},new int[4]{4320, 3420, 6500, 8500},
			12 , 0.03f);

	}
	#endregion

	/// <summary>
	/// Writes slots 0 to 5, so itemShape needs at least 6 sprites. The fourth argument equals each
	/// item's slot, and the last argument is 1 for the first three items and 0 for the rest.
	/// </summary>
	protected void InitializeItems (){

		item = new Item[itemShape.Length];
			
		// cartigh
		item [0] = new Item (ItemType.Magazine, itemShape [0], 10 , 0, 1);

		// Med_kit
		item [1] = new Item (ItemType.Health, itemShape [1], 20, 1, 1);

		// FullOmMag
		item [2] = new Item (ItemType.FullMagazine, itemShape [2], 20, 2, 1);

		// Magnet
		item [3] = new Item (ItemType.Magnet, itemShape [3], 15, 3, 0);

		// Armor
		item [4] = new Item (ItemType.Armor, itemShape [4], 25, 4, 0);

		// Grande
		item [5] = new Item (ItemType.Grenade, itemShape [5], 40, 5, 0);

	}

	/// <summary>
	/// Writes slots 0 to 6, so characterObject needs at least 7 entries, and the third argument
	/// equals each character's slot. The first two characters get five-entry arrays and the others
	/// four-entry ones; within one character all four arrays have the same length.
	/// </summary>
	protected void InitializeCharacters (){

		character = new Character[characterObject.Length];

		// Sattyyar
		character[0] = new Character ("Sattyyar" , characterObject[0], 0, 
			new int[5]{100 , 140 , 240 , 480 , 1500}, 
			new float[5]{3.2f , 3.6f , 4 , 4.4f , 4.9f},
			new int [5]{0 , 120 , 680 , 2200 , 4400},
			new int [5]{20 , 40 , 110 , 330 , 999});

		// hojaji
		character[1] = new Character ("Hojaji" , characterObject[1], 1, 
			new int[5]{100 , 140 , 240 , 480 , 1500}, 
			new float[5]{3.2f , 3.6f , 4 , 4.4f , 4.9f},
			new int [5]{0 , 120 , 680 , 2200 , 4400},
			new int [5]{20 , 40 , 110 , 330 , 999});

		// Beyzaee
		character[2] = new Character ("Beyzaee" , characterObject[2], 2, 
			new int[4]{150 , 240 , 620 , 1200},
			new float[4]{3.65f , 3.75f , 3.95f , 4.15f},
			new int [4]{480 , 620 , 1100 , 4200},
			new int [4]{62 , 260 , 610, 999});
		// Zeinab
		character[3] = new Character ("Girl" , characterObject[3], 3, 
			new int[4]{380 , 570 , 820 , 2000}, 
			new float[4]{4.3f , 4.5f , 4.7f , 4.9f}, 
			new int [4]{2200 , 2400 , 3260 , 5420},
			new int [4]{100 , 340 , 800 , 9999});

		// Afgahni
		character[4] = new Character ("Afghan" , characterObject[4], 4, 
			new int[4]{280 , 420 , 800 , 1600}, 
			new float[4]{4.1f , 4.25f , 4.4f , 4.55f}, 
			new int [4]{1200 , 1420 , 3100 , 4200},
			new int [4]{114 , 400 , 880, 9999});

		// Fakhrapur
		character[5] = new Character ("Chamran" , characterObject[5], 5, 
			new int[4]{480 , 720 , 1220 , 3200}, 
			new float[4]{4.8f , 4.95f , 5.1f , 5.25f}, 
			new int [4]{3800 , 4120 , 5600 , 8400},
			new int [4]{344 , 820 , 1000, 99999});

		// Suleymani
		character[6] = new Character ("Qasem" , characterObject[6], 6, 
			new int[4]{1600 , 2200 , 3600 , 6200}, 
			new float[4]{5.2f , 5.35f , 5.5f , 5.65f}, 
			new int [4]{7200, 6620, 8420, 10658},
			new int [4]{9999 , 99999 , 999999 , 9999999});
	}

}
