/*
 * Follows the Player's character with a smoothed camera. Update uses SmoothDamp to pull an aim
 * point toward the character, with separate offsets for exploring and combat. MoveCamera then
 * eases the camera to a set height and distance from that aim point and turns it toward a smoothed
 * look target.
 */
using UnityEngine;

public class PlayCam : MonoBehaviour {

  Player player;

  private Vector3 aimPosition;
	private Vector3 aimPosition_target;
	private Vector3 aimPosition_velocity;

	private Vector3 lookAt;

  public Vector3 aimPositionOffset;
  public Vector3 aimPositionOffsetCombat;

  private float maxSmoothTime = 0.4f;
  private float minSmoothTime = 0.2f;
  private float smoothTimeDecay = 0.15f;

	private float smoothTime;

  private bool wasMoving;

  public float zoomDistance = 18f;
  public float zoomDistanceCombat = 12f;

  public float height = 9.1f;
  public float heightCombat = 11f;

  void Start () {
    // These values overwrite whatever the inspector held for both offsets.
    aimPositionOffset = new Vector3 ( 3.5f, 2.2f,0.0f);
    aimPositionOffsetCombat = new Vector3 ( 3.0f, 6f,0.0f);

    player = FindObjectOfType<Player>();

    wasMoving = false;

    ForceReset();
  }

  /// <summary>
  /// Snaps the aim point to the character's ground position with zero velocity and the slowest
  /// smoothing.
  /// </summary>
  public void ForceReset () {
    if (player != null) {
    aimPosition_target = player.Character.transform.position;
    aimPosition_target.y = 0f;
    aimPosition = aimPosition_target;
    aimPosition_velocity = Vector3.zero;

    smoothTime = maxSmoothTime;
    }
  }

	void Update () {

    if (player != null) {

      bool isMoving = player.Character.IsRunning ();

      // Stopping restores the slowest smoothing. The smoothing then tightens by 0.15 per second
      // down to 0.2, which takes about 1.3 s from 0.4.
      if (isMoving != wasMoving) {
        if (! isMoving)
          smoothTime = maxSmoothTime;

        wasMoving = isMoving;
      }

      smoothTime = Mathf.Max (minSmoothTime, smoothTime - (smoothTimeDecay * Time.deltaTime));

      if (GamePlayer.Instance.State == GamePlayerState.Exploring) {

        // With the default offset the target is the position plus (-2.5, -2.2, 0). The look target
        // adds the offset back, which lands one unit right of the character.
        Vector3 playerCharacterPosition = player.Character.transform.position - this.aimPositionOffset + new Vector3 ( 1, 0f, 0);
        aimPosition = Vector3.SmoothDamp(this.aimPosition, playerCharacterPosition, ref this.aimPosition_velocity, smoothTime);

    MoveCamera ();

      } else if (( GamePlayer.Instance.State == GamePlayerState.Combat ) && (GamePlayer.Instance.CombatManager.CurrentAttacker != null) && (GamePlayer.Instance.Player != null)) {

        Vector3 playerCharacterPosition = player.Character.transform.position  - this.aimPositionOffsetCombat;
        aimPosition = Vector3.SmoothDamp(this.aimPosition, playerCharacterPosition, ref this.aimPosition_velocity, smoothTime);

        MoveCamera ();

      }

    } else {

      player = FindObjectOfType<Player>();

    }

  }

  private void MoveCamera () {
    float zoom = (GamePlayer.Instance.State == GamePlayerState.Combat) ? zoomDistanceCombat : zoomDistance;
    Vector3 offset = (GamePlayer.Instance.State == GamePlayerState.Combat) ? aimPositionOffsetCombat : aimPositionOffset;
    float height_ = (GamePlayer.Instance.State == GamePlayerState.Combat) ? heightCombat : height;

    // The camera sits height above the aim point and far enough back that its distance from it is
    // zoom. Exploring gives sqrt(18² - 9.1²) ≈ 15.5 back, and combat gives sqrt(12² - 11²) ≈ 4.8.
    transform.localPosition = Vector3.Lerp(transform.localPosition, (aimPosition + new Vector3 ( 0, height_, -(Mathf.Sqrt (Mathf.Max( zoom*zoom - height_*height_, 0f) )) ) ), (8) * Time.deltaTime);

    lookAt = Vector3.Lerp(lookAt, aimPosition + offset, (8) * Time.deltaTime);
    transform.LookAt(lookAt);
  }
}
