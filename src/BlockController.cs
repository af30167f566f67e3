/*
 * Places and drives the two rotating rings of blocks around the current tower. arrangeBlocks reads
 * the stage for a 1-based station and shows only the ring children that stage lists. It then
 * starts each ring with the stage's speed, rotation mode and a swing offset.
 */
using UnityEngine;

public class BlockController : MonoBehaviour
{
    public static BlockController instance;
    public Blocks innerCircle;
    public Blocks outerCircle;
    float innerSpeed;
    float outerSpeed;
    bool dondur;
    
    private void Awake()
    {
        instance = this;
    }

    public void Yerlestir(Vector3 position)
    {
        // Both rings go to a y of 5.1 whatever the given height, and only x and z are kept from
        // the position.
        innerCircle.SetPosition(new Vector3(position.x, 5.1f, position.z));
        outerCircle.SetPosition(new Vector3(position.x,5.1f,position.z));
    }
    
    void RotateInner(float speed)
    {
        innerCircle.StartRotation(speed);
    }
    
    void RotateOuter(float speed)
    {
        outerCircle.StartRotation(speed);
    }    
    public void Dondur(float innerSpeed,float outerSpeed)
    {
        RotateInner(innerSpeed);
        RotateOuter(outerSpeed);
    }

    public void arrangeBlocks(LevelInfo currentLevelInfo, int currentStation)
    {
        Debug.Log(currentLevelInfo);
        
        // currentStation is 1-based, so station 1 reads stages[0].
        StageInfo stageInfo = currentLevelInfo.stages[currentStation - 1];
        
        float innerBlockDegreeSum = 0;
        int innerOpenBlockCount = 0;
        
        float outerBlockDegreeSum = 0;
        int outerOpenBlockCount = 0;

        for (int i = 0; i < innerCircle.transform.childCount; i++)
        {
            // Every child is hidden first, so blocks from the previous stage are not left visible.
            innerCircle.transform.GetChild(i).gameObject.SetActive(false);

            if (stageInfo.innerCircle_blockToBeOpenedIndexes.Contains(i))
            {
                innerCircle.transform.GetChild(i).gameObject.SetActive(true);
                innerBlockDegreeSum += 15f;
                innerOpenBlockCount += 1;
            }
        }

        for (int i = 0; i < outerCircle.transform.childCount; i++)
        {
            outerCircle.transform.GetChild(i).gameObject.SetActive(false);
            if (stageInfo.outerCircle_blockToBeOpenedIndexes.Contains(i))
            {
                outerCircle.transform.GetChild(i).gameObject.SetActive(true);
                outerBlockDegreeSum += 15f;
                outerOpenBlockCount += 1;
            }
        }

        // Each open block adds 15, so the average is 15 whenever any block is open: 3 blocks give
        // 45 / 3. With no open blocks it is 0, which avoids a division by zero.
        innerCircle.StartRotation(stageInfo.innerCircleSpeed, stageInfo.innerCircleIsFullRotating,
            innerOpenBlockCount == 0 ? 0 : innerBlockDegreeSum / innerOpenBlockCount);
        
        outerCircle.StartRotation(stageInfo.outerCircleSpeed, stageInfo.outerCircleIsFullRotating,
            outerOpenBlockCount == 0 ? 0 : outerBlockDegreeSum / outerOpenBlockCount);
    }
}
