/*
 * Drives one level marker on the world map: it picks its sprite from saved progress, plays a
 * reveal when it becomes reachable, and opens the level popup when clicked. WorldMap calls Load
 * for saved levels and starts EnableLevel as a coroutine for the next one. The reveal scales the
 * dots in one after another, then clears fog, then enables the collider, so the button only takes
 * clicks once the reveal has played. The static current keeps the last clicked button, which
 * WorldMap.SwitchMaps reads.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour {
	
	public Collider2D myCollider;
	public GameObject levelButton;
	public string levelName;
	public int stars;
	public static LevelButton current;
	public int cost;
	public bool completed;
	public Tween pulseTween;

	public int levelID;
	public string displayLevelName;
	public SpriteRenderer mySprite;
    public List<GameObject> dots = new List<GameObject>();
	public Vector3 startScale;

	void ClearFog() {
		mySprite.transform.DOScale(startScale*1.5f, 0.3f).
		        SetLoops(1).SetEase(Ease.InOutBack).OnComplete(ResetScale);
        mySprite.sprite = WorldMap.Me.discoveredLevelSprite;
		WorldMap.Me.RemoveFog(gameObject);
	}

	[ContextMenu("show level")]
	public IEnumerator EnableLevel() {

		yield return null;

		var seq = DOTween.Sequence();

        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].gameObject.SetActive(true);
            dots[i].transform.localScale = Vector3.zero;

            seq.Append(dots[i].transform.DOScale(0.6226156f, 0.2f).SetEase(Ease.OutBack));
			seq.AppendInterval(0.05f);
        }

		seq.AppendCallback(ClearFog);
		seq.AppendInterval(0.2f);
		seq.AppendCallback(ColliderEnabler);
		seq.Play();

		// A pulse that is already running is kept, so a second reveal does not stack another
		// endless looping tween on the same transform.
		if (pulseTween != null) {
			yield break;
		}

		pulseTween = mySprite.transform.DOScale(startScale.x*1.1f, 0.4f).SetLoops(-1, LoopType.Yoyo);
	}

	void Start() {
		startScale = mySprite.transform.localScale;
	}

	void ColliderEnabler () {
		myCollider.enabled = true;
	}

	void OnMouseUp () {
		current = this;
		AudioManager.Me.Play(AudioClipEnum.UI_LEVEL);
		MainGUI.Me.levelPopup.Show (this);
	}

	void ResetScale () {
		mySprite.transform.DOScale(startScale, 0.2f).
		        SetEase(Ease.OutBounce);
	}

    /// <summary>
    /// With hidden set, only the hidden sprite is applied; the dots stay as they are and no fog is
    /// removed.
    /// </summary>
    public void Load(bool hidden = false) {
		if (hidden) {
			mySprite.sprite = WorldMap.Me.hiddenLevelSprite;
			return;
		}
        // Any positive star count shows the completed sprite, and zero shows the discovered one.
        mySprite.sprite = stars > 0 ? WorldMap.Me.completedLevelSprite : WorldMap.Me.discoveredLevelSprite;
        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].gameObject.SetActive(true);
            dots[i].transform.localScale = new Vector3(0.6226156f, 0.6226156f, 0.6226156f);
        }
        WorldMap.Me.RemoveFog(gameObject);

    }

}
