/*
 * Holds the level data as a ScriptableObject asset. It is a list of levels, and each level is a
 * list of stages giving the tower size, the ring block layout, the ring speeds and the platform
 * turn.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "MyObjects/LevelData")]
public class LevelController : ScriptableObject
{
    public List<LevelInfo> levels;

    
}

[System.Serializable]
public class LevelBlockMetaData
{
    
}




[System.Serializable]
public class LevelInfo
{
    public List<StageInfo> stages;
}

[System.Serializable]
public class StageInfo
{
    public int towerCount;
    public float rotationToNextStage;
    /// <summary>
    /// The indexes refer to children of the ring transforms. A speed below 1 in magnitude hides
    /// that ring.
    /// </summary>
    public List<int> innerCircle_blockToBeOpenedIndexes;
    public List<int> outerCircle_blockToBeOpenedIndexes;
    public float innerCircleSpeed;
    public float outerCircleSpeed;
    public bool innerCircleIsFullRotating;
    public bool outerCircleIsFullRotating;
        
}
