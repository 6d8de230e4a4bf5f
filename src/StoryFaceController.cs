/*
 * Shows a character portrait in a UI Image and animates changes of speaker. Awake fills a sprite
 * table indexed by StoryActor and StoryFaceMood integer values and starts the image at zero scale.
 * SetFace runs a coroutine that shrinks the old portrait, swaps the sprite and grows the new one,
 * while IsSettingFace reports true. A mood change for the same actor swaps the sprite at once.
 * Hide collapses the image and resets the actor, so the next face appears without shrinking first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class StoryFaceController : MonoBehaviour {
	
	public Image imageFace;
	public Sprite wuNeutral;
	public Sprite wuSurprised;
	public Sprite wuHappy;
	public Sprite wuSad;
	public Sprite wuAngry;
	public Sprite wuCorrupted;
	public Sprite kaiNeutral;
	public Sprite kaiSurprised;
	public Sprite kaiHappy;
	public Sprite kaiSad;
	public Sprite kaiAngry;
	public Sprite kaiCorrupted;
	public Sprite jayNeutral;
	public Sprite jaySurprised;
	public Sprite jayHappy;
	public Sprite jaySad;
	public Sprite jayAngry;
	public Sprite jayCorrupted;
	public Sprite zaneNeutral;
	public Sprite zaneSurprised;
	public Sprite zaneHappy;
	public Sprite zaneSad;
	public Sprite zaneAngry;
	public Sprite zaneCorrupted;
	public Sprite coleNeutral;
	public Sprite coleSurprised;
	public Sprite coleHappy;
	public Sprite coleSad;
	public Sprite coleAngry;
	public Sprite coleCorrupted;
	public Sprite falconNeutral;
	public Sprite falconSurprised;
	public Sprite falconHappy;
	public Sprite falconSad;
	public Sprite falconAngry;
	public Sprite falconCorrupted;
	public Sprite lloydNeutral;
	public Sprite lloydSurprised;
	public Sprite lloydHappy;
	public Sprite lloydSad;
	public Sprite lloydAngry;
	public Sprite lloydCorrupted;
	public Sprite nyaNeutral;
	public Sprite nyaSurprised;
	public Sprite nyaHappy;
	public Sprite nyaSad;
	public Sprite nyaAngry;
	public Sprite nyaCorrupted;
	public Sprite pythorNeutral;
	public Sprite pythorSurprised;
	public Sprite pythorHappy;
	public Sprite pythorSad;
	public Sprite pythorAngry;
	public Sprite pythorCorrupted;
	public Sprite fangtomNeutral;
	public Sprite fangtomSurprised;
	public Sprite fangtomHappy;
	public Sprite fangtomSad;
	public Sprite fangtomAngry;
	public Sprite fangtomCorrupted;
	
	/// <summary>
	/// The table has ten actor rows and six mood columns; StoryActor and StoryFaceMood values used
	/// as indices must fall in 0–9 and 0–5, or lookups throw.
	/// </summary>
	int numActors = 10;
	int numExpressions = 6;
	private Sprite[,] faces;
	
	private StoryFaceMood currentMood;
	/// <summary>
	/// Unknown marks that no face is shown, which makes DoSetFace skip the shrink phase.
	/// </summary>
	private StoryActor currentActor = StoryActor.Unknown;
	private bool isSettingFace;
	public bool IsSettingFace { get { return isSettingFace; } }
	
	/// <summary>
	/// Seconds for the shrink and again for the grow, so an actor change takes about 0.3 seconds.
	/// </summary>
	private float scaleDuration = 0.15f;
	
	void Awake() {
		
		currentActor = StoryActor.Unknown;
		
		// Zero scale keeps the image invisible until the first SetFace grows it.
		imageFace.transform.localScale = Vector3.zero;
		
		faces = new Sprite[numActors,numExpressions];
		
		// WU
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Neutral] = wuNeutral;
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Surprised] = wuSurprised;
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Happy] = wuHappy;
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Sad] = wuSad;
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Angry] = wuAngry;
		faces[(int)StoryActor.Wu,(int)StoryFaceMood.Corrupted] = wuCorrupted;
		// KAI
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Neutral] = kaiNeutral;
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Surprised] = kaiSurprised;
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Happy] = kaiHappy;
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Sad] = kaiSad;
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Angry] = kaiAngry;
		faces[(int)StoryActor.Kai,(int)StoryFaceMood.Corrupted] = kaiCorrupted;
		// JAY
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Neutral] = jayNeutral;
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Surprised] = jaySurprised;
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Happy] = jayHappy;
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Sad] = jaySad;
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Angry] = jayAngry;
		faces[(int)StoryActor.Jay,(int)StoryFaceMood.Corrupted] = jayCorrupted;
		// ZANE
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Neutral] = zaneNeutral;
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Surprised] = zaneSurprised;
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Happy] = zaneHappy;
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Sad] = zaneSad;
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Angry] = zaneAngry;
		faces[(int)StoryActor.Zane,(int)StoryFaceMood.Corrupted] = zaneCorrupted;
		//COLE
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Neutral] = coleNeutral;
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Surprised] = coleSurprised;
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Happy] = coleHappy;
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Sad] = coleSad;
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Angry] = coleAngry;
		faces[(int)StoryActor.Cole,(int)StoryFaceMood.Corrupted] = coleCorrupted;
		//FALCON
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Neutral] = falconNeutral;
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Surprised] = falconSurprised;
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Happy] = falconHappy;
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Sad] = falconSad;
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Angry] = falconAngry;
		faces[(int)StoryActor.Falcon,(int)StoryFaceMood.Corrupted] = falconCorrupted;
		//LLOYD
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Neutral] = lloydNeutral;
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Surprised] = lloydSurprised;
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Happy] = lloydHappy;
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Sad] = lloydSad;
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Angry] = lloydAngry;
		faces[(int)StoryActor.Lloyd,(int)StoryFaceMood.Corrupted] = lloydCorrupted;
		//NYA
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Neutral] = nyaNeutral;
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Surprised] = nyaSurprised;
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Happy] = nyaHappy;
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Sad] = nyaSad;
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Angry] = nyaAngry;
		faces[(int)StoryActor.Nya,(int)StoryFaceMood.Corrupted] = nyaCorrupted;
		//PYTHOR
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Neutral] = pythorNeutral;
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Surprised] = pythorSurprised;
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Happy] = pythorHappy;
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Sad] = pythorSad;
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Angry] = pythorAngry;
		faces[(int)StoryActor.Pythor,(int)StoryFaceMood.Corrupted] = pythorCorrupted;
		//FANGTOM
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Neutral] = fangtomNeutral;
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Surprised] = fangtomSurprised;
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Happy] = fangtomHappy;
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Sad] = fangtomSad;
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Angry] = fangtomAngry;
		faces[(int)StoryActor.Fangtom,(int)StoryFaceMood.Corrupted] = fangtomCorrupted;
		
	}
	
	/// <summary>
	/// Resets currentActor so the next SetFace, even for the same actor, runs the grow animation
	/// instead of only swapping the sprite.
	/// </summary>
	public void Hide() {
		imageFace.transform.localScale = Vector3.zero;
		currentActor = StoryActor.Unknown;
	}
	
	/// <summary>
	/// Each call starts its own coroutine and none stops the previous one; callers can wait until
	/// IsSettingFace is false before the next change.
	/// </summary>
	public void SetFace(StoryActor actor, StoryFaceMood mood) {
		StartCoroutine ( DoSetFace(actor, mood) );
	}
	
	IEnumerator DoSetFace(StoryActor actor, StoryFaceMood mood) {
		
		if ( currentActor != actor ) {
			
			isSettingFace = true;
			
			float startTime = Time.time;
			if ( currentActor != StoryActor.Unknown ) {
				// Runs while elapsed time is at most scaleDuration, so t stays within 0 to 1 and
				// the last frame may end short of 1. For example, 0.1 s into a 0.15 s shrink gives
				// t ≈ 0.67 and scale ≈ 0.33.
				while ( startTime + scaleDuration >= Time.time ) {
					float t = (Time.time - startTime) / scaleDuration;
					imageFace.transform.localScale = Vector3.Lerp (Vector3.one, Vector3.zero, t);
					yield return 0;
				}
			}
			
			// Snaps to zero, since the shrink may have ended short of it or been skipped, before
			// the sprite swap.
			imageFace.transform.localScale = Vector3.zero;
			imageFace.sprite = faces[(int)actor, (int)mood];
			
			// currentActor changes only after the shrink, so a SetFace arriving meanwhile still
			// sees the old actor.
			currentActor = actor;
			currentMood = mood;
			
			startTime = Time.time;
			while ( startTime + scaleDuration >= Time.time ) {
				float t = (Time.time - startTime) / scaleDuration;
				imageFace.transform.localScale = Vector3.Lerp (Vector3.zero, Vector3.one, t);
				yield return 0;
			}
			// Snaps to full size because the last loop frame may stop short of t = 1.
			imageFace.transform.localScale = Vector3.one;
			
			isSettingFace = false;
			
		} else if ( currentActor == actor && currentMood != mood ) {
			
			// Same actor with a new mood swaps the sprite instantly without animating or touching
			// isSettingFace; the same actor and mood again does nothing.
			imageFace.sprite = faces[(int)actor,(int)mood];
			currentMood = mood;
		
			yield return 0;
		} else {
			yield return 0;
		}
		
	}
	
}
