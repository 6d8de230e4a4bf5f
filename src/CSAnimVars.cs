/*
 * Holds animator parameter hashes shared by the character states. Initialize must run before any
 * use, because every hash field stays 0 until then.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CSAnimVars
{
  public static int movementSpeed;
  public static int deathAngle;
  public static int dying;

  private static List<int> triggerList = new List<int>();

  public static void Initialize() {
    CSAnimVars.movementSpeed = Animator.StringToHash("MovementSpeed");
    CSAnimVars.deathAngle = Animator.StringToHash("DeathAngle");

    CSAnimVars.triggerList.Clear();
    CSAnimVars.dying = Animator.StringToHash("Dying");
    CSAnimVars.triggerList.Add(CSAnimVars.dying);
  }

  /// <summary>
  /// Resets each hash registered as a trigger in Initialize, which adds only Dying.
  /// </summary>
  public static void ResetTriggers(Animator animator)
  {
    foreach (int i in CSAnimVars.triggerList) {
      animator.ResetTrigger(i);
    }
  }
}
