/*
 * Shows a status icon above an owner transform and, while the owner is outside the camera's view,
 * an edge-of-screen indicator turned toward it, with a rendered portrait of the owner's ninja when
 * the owner has an AIAgent. SetEmoticon switches the type and loads its sprites, Update decides
 * each frame which visuals are enabled from the type, the on-screen test, the agent's state and
 * combat, and LateUpdate faces the icon to the camera and places and rotates the indicator. An
 * owner without an AIAgent takes the null branches: plain owner position and no portrait.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmoticonGUI : MonoBehaviour {
    public SpriteRenderer spriteRenderer;
	public Image offscreenImage;
	public Image imageNinjaBg;
    public Image imageNinjaMask;
    public RawImage imageNinja;

    EmoticonGUIType currentType;
	public Transform owner;
    AIAgent ownerAgent;

	/// <summary>
	/// Assigned only in Awake, all zero, so the three portrait images sit exactly on the
	/// indicator's pixel position.
	/// </summary>
	Vector3 imageNinjaOffset;
	Vector3 imageNinjaBgOffset;
    Vector3 imageNinjaMaskOffset;

	SpriteBlinker blinker;
	/// <summary>
	/// Set after the single Alerted blink and cleared once the type leaves Alerted, so each new
	/// alert can blink again.
	/// </summary>
	bool hasBlinked = false;

    public EmoticonGUIType CurrentType
    {
        get { return currentType; }
    }

	// Use this for initialization
	void Awake () {
		spriteRenderer.enabled = false;
		offscreenImage.enabled = false;
        imageNinja.enabled = false;
		imageNinjaBg.enabled = false;
        currentType = EmoticonGUIType.None;
		imageNinjaOffset = new Vector3(0f,0f,0f);
		imageNinjaBgOffset = new Vector3(0f,0f,0f);
        imageNinjaMaskOffset = new Vector3(0f, 0f, 0f);

		blinker = spriteRenderer.gameObject.GetComponentInChildren<SpriteBlinker>();
	}

	void Start() {
        // May be null when the owner has no AIAgent; later uses check for that. A SetEmoticon call
        // before Start sees a null agent, so SetNinjaImage renders no portrait.
        ownerAgent = owner.GetComponent<AIAgent>();
    }
	
	// Update is called once per frame
	void Update () {
        // A dead agent skips the whole update, so whatever was enabled stays as it is while
        // LateUpdate keeps running.
        if (ownerAgent == null || !ownerAgent.Character.IsDead())
        {
            // The indicator turns on only when a type is set and the owner has left the view; the
            // portrait images join it only for an AIAgent owner.
            if (!offscreenImage.enabled &&
                currentType != EmoticonGUIType.None &&
                !IsVisible())
            {
                offscreenImage.enabled = true;

                if (ownerAgent != null)
                {
                    imageNinja.enabled = true;
                    imageNinjaBg.enabled = true;
                    imageNinjaMask.enabled = true;
                }
            }

            if (offscreenImage.enabled)
            {
                // Turns the indicator and all portrait images off once the type is cleared or the
                // owner is back in view.
                if (currentType == EmoticonGUIType.None ||
                    IsVisible() ||
                    (ownerAgent != null && ownerAgent.Character.IsDead()))
                {
                    offscreenImage.enabled = false;

                    imageNinja.enabled = false;
                    imageNinjaBg.enabled = false;
                    imageNinjaMask.enabled = false;
                }
            }

            if (currentType != EmoticonGUIType.Alerted &&
                hasBlinked)
            {
                hasBlinked = false;
            }


            // Reset each frame, so the icon keeps full size unless the Alerted branch below scales
            // it.
            spriteRenderer.gameObject.transform.localScale = Vector3.one;
            // An Alerted icon grows with the agent's spotted meter while its state orders below
            // Knockout in the enum: a meter of 0.5 draws the icon at half size.
            if (currentType == EmoticonGUIType.Alerted &&
                ownerAgent != null &&
                ownerAgent.State < AIAgentState.Knockout)
            {
                if (!spriteRenderer.enabled)
                {
                    spriteRenderer.enabled = true;
                }
                spriteRenderer.gameObject.transform.localScale = new Vector3(ownerAgent.SpottetPlayerMeter,
                                                                            ownerAgent.SpottetPlayerMeter,
                                                                            ownerAgent.SpottetPlayerMeter);
                // Blinks once the meter passes 0.99 outside combat; hasBlinked keeps it to one
                // blink per alert.
                if (!hasBlinked &&
                    ownerAgent.SpottetPlayerMeter > 0.99f &&
                    GamePlayer.Instance.State != GamePlayerState.Combat)
                {
                    blinker.Blink(Color.white, 0.5f);
                    hasBlinked = true;
                }
            }

            // In combat only the agent that is the combat manager's secondary attacker keeps its
            // Alerted icon; the others reset the blinker and hide it.
            if (GamePlayer.Instance.State == GamePlayerState.Combat &&
                ownerAgent != null &&
                currentType == EmoticonGUIType.Alerted)
            {
                if (GamePlayer.Instance.CombatManager.SecondaryAttacker == ownerAgent &&
                    !spriteRenderer.enabled)
                {
                    spriteRenderer.enabled = true;
                }
                else if (GamePlayer.Instance.CombatManager.SecondaryAttacker != ownerAgent &&
                         spriteRenderer.enabled)
                {
                    blinker.Reset();
                    spriteRenderer.enabled = false;
                }
            }
        }

    }

    void LateUpdate()
    {
        if (spriteRenderer.enabled)
        {
            spriteRenderer.gameObject.transform.LookAt(Camera.main.transform.position, Vector3.up);
        }

        if (offscreenImage.enabled)
        {
            Vector3 viewPos;
            // Agents are tracked by their head transform, other owners by their own position;
            // IsVisible makes the same choice.
            if (ownerAgent == null)
            {
                viewPos = Camera.main.WorldToViewportPoint(owner.position);
            } else
            {
                viewPos = Camera.main.WorldToViewportPoint(ownerAgent.Character.headTransform.position);
            }

            Vector3 imagePos = new Vector3(Mathf.Clamp(viewPos.x, 0f, 1f),
                                          Mathf.Clamp(viewPos.y, 0f, 1f),
                                          0.0f);
		
		    // Clamping to 0..1 first pins a position outside the view to the nearest screen edge.
		    float imagePixelX = imagePos.x * Screen.width;
		    float imagePixelY = imagePos.y * Screen.height;

		    // Clamp info the screen
		    if ( imagePixelX + offscreenImage.rectTransform.sizeDelta.x / 2f > Screen.width) { imagePixelX += Screen.width - (imagePixelX + offscreenImage.rectTransform.sizeDelta.x / 2f); }
		    // Each clamp that fires moves the coordinate to half the indicator's size inside the
		    // edge: on a 1920-wide screen with a 100-wide image, an x of 1920 becomes 1870 and an
		    // x of 0 becomes 50.
		    if ( imagePixelY + offscreenImage.rectTransform.sizeDelta.y / 2f > Screen.height) { imagePixelY += Screen.height - (imagePixelY + offscreenImage.rectTransform.sizeDelta.y / 2f); }
		    if ( imagePixelX - offscreenImage.rectTransform.sizeDelta.x / 2f < 0.0f) { imagePixelX -= imagePixelX - offscreenImage.rectTransform.sizeDelta.x / 2f; }
		    if ( imagePixelY - offscreenImage.rectTransform.sizeDelta.y / 2f < 0f) { imagePixelY -= imagePixelY - offscreenImage.rectTransform.sizeDelta.y / 2f; }

		    offscreenImage.transform.parent.transform.position = new Vector3(imagePixelX, imagePixelY, 0);

            imageNinja.transform.position = new Vector3(imagePixelX, imagePixelY, 0) + imageNinjaOffset;
		    imageNinjaBg.transform.position = new Vector3(imagePixelX, imagePixelY, 0) + imageNinjaBgOffset;
            imageNinjaMask.transform.position = new Vector3(imagePixelX, imagePixelY, 0) + imageNinjaMaskOffset;

            // The arrow's pixel position back in viewport units, at the owner's depth.
            Vector3 arrowViewportPos = new Vector3(imagePixelX / Screen.width, imagePixelY / Screen.height, viewPos.z);
            Vector3 worldToScreenPoint;
            if (ownerAgent == null)
            {
                worldToScreenPoint = Camera.main.ViewportToWorldPoint(arrowViewportPos) - owner.position;
            } else
            {
                worldToScreenPoint = Camera.main.ViewportToWorldPoint(arrowViewportPos) - ownerAgent.Character.headTransform.position;
            }
		    // The offset from the owner to the world point behind the indicator sets its
		    // direction: only its x and z feed Atan2, converted to degrees plus 90, so an offset
		    // of (1, 0, 0) gives 180 degrees and (0, 0, 1) gives 90.
		    offscreenImage.transform.parent.transform.eulerAngles = new Vector3(0, 0, 180 / Mathf.PI * Mathf.Atan2(worldToScreenPoint.x, worldToScreenPoint.z) + 90);
        }
		
		// Hide emoticon during cutscenes
		if (GamePlayer.Instance.Player.Character.CurrentStateNameHash() == StateHash.missionEnding) {
			// This runs after Update, which can enable both visuals again, so they stay hidden on
			// every frame spent in the missionEnding state.
			if (spriteRenderer.enabled == true) { 
				spriteRenderer.enabled = false;
			}
			
			if (offscreenImage.enabled == true) { 
				offscreenImage.enabled = false;
			}
		}
    }

    public void SetEmoticon(EmoticonGUIType type)
    {
        // Each case acts only on a change of type, so repeated calls with the same type load no
        // sprites and render no new portrait.
        switch (type)
        {
            // None only hides the world icon; Update hides the indicator and portrait on its next
            // run.
            case EmoticonGUIType.None:
                if (currentType != EmoticonGUIType.None)
                {
                    if (spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = false;
                    }
                    currentType = type;
                }
                break;
            case EmoticonGUIType.Alerted:
                if (currentType != EmoticonGUIType.Alerted)
                {
                    if (!spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = true;
                    }

                    spriteRenderer.sprite = Resources.Load<Sprite>(Paths.emoticonAlertedIcon);
                    offscreenImage.sprite = Resources.Load<Sprite>(Paths.emoticonAlertedOffscreen);

                    SetNinjaImage();
                    currentType = type;
                }
                break;
            case EmoticonGUIType.Suspicious:
                if (currentType != EmoticonGUIType.Suspicious)
                {
                    if (!spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = true;
                    }

                    spriteRenderer.sprite = Resources.Load<Sprite>(Paths.emoticonSuspicious);
                    offscreenImage.sprite = Resources.Load<Sprite>(Paths.emoticonSuspiciousOffscreen);

                    SetNinjaImage();
                    currentType = type;
                }
                break;
            // Door clears the world sprite but leaves the renderer enabled, so only the offscreen
            // art shows anything; it renders no portrait.
            case EmoticonGUIType.Door:
                if (currentType != EmoticonGUIType.Door)
                {
                    if (!spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = true;
                    }

                    offscreenImage.sprite = Resources.Load<Sprite>(Paths.emoticonDoorOffscreen);
                    spriteRenderer.sprite = null;
                    currentType = type;
                }
                break;
            case EmoticonGUIType.Attacking:
                if (currentType != EmoticonGUIType.Attacking)
                {
                    if (!spriteRenderer.enabled)
                    {
                        spriteRenderer.enabled = true;
                    }

                    spriteRenderer.sprite = Resources.Load<Sprite>(Paths.emoticonAttackingIcon);
                    offscreenImage.sprite = Resources.Load<Sprite>(Paths.emoticonAttackingOffscreen);
                    currentType = type;
                }
                break;
            default:
                Debug.LogError("Unknown emoticion type...");
                break;
        }
    }

    // Returns true when a ninja is available to be found in the current Emoticion GUI
    bool SetNinjaImage()
    {
        if (ownerAgent == null)
        {
            return false;
        }

        // The old texture is released before a new one replaces it; the as-cast yields null for
        // any other texture type, which skips the release.
        RenderTexture ninjaImage = imageNinja.texture as RenderTexture;
        if (ninjaImage)
        {
            ninjaImage.Release();
        }

        int[] ids = { ownerAgent.Character.NinjaID };
        // Renders only this agent's ninja, at twice the RawImage's rect size, such as 128 by 128
        // for a 64 by 64 image.
        RenderTexture[] texs = CharacterPreviewRenderer.Generate(ids, (int)imageNinja.rectTransform.sizeDelta.x*2, (int)imageNinja.rectTransform.sizeDelta.y*2, true);

        imageNinja.texture = texs[0];
        return true;
    }

	public void OnDestroy () {
		// Releases whichever render texture the RawImage holds at destruction, such as the last
		// one SetNinjaImage made.
		RenderTexture ninjaImage = imageNinja.texture as RenderTexture;
		if (ninjaImage) {
			ninjaImage.Release();
		}
	}

	bool IsVisible () {
        Vector3 viewportPosition;
        if (ownerAgent == null)
        {
            viewportPosition = Camera.main.WorldToViewportPoint(owner.position);
        } else
        {
            viewportPosition = Camera.main.WorldToViewportPoint(ownerAgent.Character.headTransform.position);
        }

		// Edges count as outside: a viewport x of exactly 0 or 1 reports not visible.
		if (viewportPosition.x <= 0f || viewportPosition.x >= 1f || viewportPosition.y <= 0f || viewportPosition.y >= 1f)
		{
			return false;
		}
		return true;
	}
}
