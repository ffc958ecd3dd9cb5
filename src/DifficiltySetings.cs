/*
 * Serializable per-difficulty data: display name, two reward amounts and Specs.
 */
using UnityEngine;

[System.Serializable]
public class DifficiltySetings {

    public string Name;

    public int RewardForEnemy;

    public int RewardForWin;

    public int Specs;
}
