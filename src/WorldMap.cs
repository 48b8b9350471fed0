/*
 * Owns the world map: the level buttons, their saved stars in PlayerPrefs, and a fog mask texture
 * that is opened up around revealed levels. Awake registers the static Me, copies the mask into a
 * writable RGBA32 texture and binds it to the material's _AlphaTex, so pixel writes change the
 * copy and not the imported asset. Start loads the saved stars, marks completed levels and starts
 * revealing the next level. ShowNextLevel moves the reveal on, and Save writes stars back by level
 * index.
 */
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;

public class WorldMap : MonoBehaviour {

	public Sprite 						completedLevelSprite;
	public Sprite 						hiddenLevelSprite;
	public Sprite 						discoveredLevelSprite;
	public Texture2D 					maskTexture;
	public Texture2D 					smallMaskTexture;
	public Material 					myMat;
	public static WorldMap 				Me;
	public int 							currentLevelNumber;
	public Color [] 						maskColors;
	public Color [] 						mainColors;
	public Camera 						worldCamera;

	public List <GameObject>  			worldMapObjects      = new List<GameObject>();
	public List <LevelButton> 			levelButtons         = new List<LevelButton>();
	public FuelManager 					fuelManager;

	public int 							currentFuel;
	public int 							maxFuel = 25;
	public GameObject 					guiEventSystem;
	public GameObject 					dotween;

	/// <summary>
	/// Casts a ray along +z from the caller's position, up to 100 units, and turns the hit texture
	/// coordinate into a mask pixel, then centres the small brush on it by subtracting half its
	/// size. For example, a hit at UV (0.5, 0.5) on a 512-pixel mask with a 64-pixel brush starts
	/// the block at pixel (224, 224).
	/// </summary>
	public void RemoveFog(GameObject caller) {
		RaycastHit hit;

		Ray ray = new Ray(caller.transform.position, new Vector3(0, 0, 1));

		if (Physics.Raycast (ray, out hit, 100))
		{
			Texture2D tex = maskTexture;
			Vector2 pixelUV = hit.textureCoord;
			int pixelX = Mathf.RoundToInt(pixelUV.x * tex.width);
			int pixelY = Mathf.RoundToInt(pixelUV.y * tex.height);
			pixelX    -= smallMaskTexture.width/2;
			pixelY    -= smallMaskTexture.height/2;

			mainColors =  tex.GetPixels(
				pixelX,
				pixelY,
				smallMaskTexture.width,
				smallMaskTexture.height
			);

			// The brush colours are added rather than blended, so each reveal raises the mask
			// values under the brush. The block is read and written at the same position and size,
			// so index i matches between mainColors and maskColors.
			for (int i = 0; i < smallMaskTexture.height*smallMaskTexture.width; i++) {
				mainColors [i] += maskColors [i];
			}

			tex.SetPixels(pixelX, pixelY, smallMaskTexture.width, smallMaskTexture.height,
				mainColors);
			// Apply uploads the edited pixels so the material shows the change.
			tex.Apply();
		}
	}

	void Awake() {
		Me = this;

		// The brush pixels are read once here and reused by every RemoveFog call.
		maskColors = smallMaskTexture.GetPixels ();
		Color[] orig = maskTexture.GetPixels();
		maskTexture = new Texture2D (maskTexture.width, maskTexture.height, TextureFormat.RGBA32, false);
		maskTexture.SetPixels (orig);
		maskTexture.Apply ();

		myMat.SetTexture ("_AlphaTex", maskTexture);
	}

	void Start () {
		DOTween.Init ();
		dotween = GameObject.Find ("[DOTween]");
		Load();
	}
		
	public void LevelRevealComplete() {
		
	}

	/// <summary>
	/// This reads LevelButton.current, so a button must have been clicked first. The camera is
	/// reset to orthographic size 5 and centred on that button at z -9.
	/// </summary>
	public void SwitchMaps (bool mode) {
		foreach (GameObject gO in worldMapObjects) {
			gO.SetActive (mode);
		}

		worldCamera.transform.position = new Vector3(0,0,-9);
		worldCamera.orthographicSize   = 5;
		worldCamera.transform.localPosition = new Vector3(LevelButton.current.transform.localPosition.x,
		                                                  LevelButton.current.transform.localPosition.y, -9);
		MainGUI.Me.levelPopup.ClosePopup ();

	}

	public void ShowNextLevel() {

		if (currentLevelNumber >= levelButtons.Count) {
			return;
		}

		// Stops the pulse on the current level and gives its sprite a fixed scale, then reveals
		// the following level if there is one.
		if (levelButtons [currentLevelNumber].pulseTween != null) {
			levelButtons [currentLevelNumber].pulseTween.Kill ();
			levelButtons [currentLevelNumber].mySprite.transform.localScale = new Vector3 (0.300511f, 0.300511f, 0.300511f);
		}

		if (currentLevelNumber + 1 < levelButtons.Count) {
			StartCoroutine (levelButtons [currentLevelNumber + 1].EnableLevel());
		}


	}

	void Load() {
		for (int i = 0; i < levelButtons.Count; i++) {
			// The keys are level indices as strings, such as "0" and "1"; a button with no key
			// keeps the values it has in the scene.
			if (PlayerPrefs.HasKey(i.ToString())) {
				levelButtons [i].stars = PlayerPrefs.GetInt (i.ToString());

				if (levelButtons [i].stars > 0) { levelButtons [i].myCollider.enabled = true;
					// After the loop, currentLevelNumber is the highest index with more than zero
					// stars.
					currentLevelNumber 	  = i; 
					levelButtons [i].completed    = true; }
                    // A negative stored value loads the hidden sprite, and zero or more loads the
                    // visible one.
                    levelButtons[i].Load(levelButtons[i].stars <0);
                
            }
		}
        
		// If a later button exists, the one after currentLevelNumber is revealed and the camera is
		// centred on it; otherwise the last level is revealed again. With no saved stars,
		// currentLevelNumber keeps its starting value, so with 0 it is button 1 that gets
		// revealed.
		if (currentLevelNumber < levelButtons.Count - 1)
		{ 
			StartCoroutine(levelButtons[currentLevelNumber + 1].EnableLevel()); 
			worldCamera.transform.localPosition = new Vector3(
			                                            levelButtons[currentLevelNumber + 1].transform.localPosition.x,
		                                                  levelButtons[currentLevelNumber + 1].transform.localPosition.y, -9); 
		}
		else
		{ 
			StartCoroutine(levelButtons[currentLevelNumber].EnableLevel()); 
			worldCamera.transform.localPosition = new Vector3(
			                                            levelButtons[currentLevelNumber].transform.localPosition.x,
		                                                  levelButtons[currentLevelNumber].transform.localPosition.y, -9); 
		}

	}

	/// <summary>
	/// Every button's stars are written, zeros included, so after a save each index has a key and
	/// Load visits every button.
	/// </summary>
	public void Save() {

		for (int i = 0; i < levelButtons.Count; i++) {
			PlayerPrefs.SetInt (i.ToString (), levelButtons[i].stars);
		}
		PlayerPrefs.Save ();
	}
}
