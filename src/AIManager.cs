/*
 * Holds a single shared instance with the scene's ninja, green piece and tree lists, and answers
 * nearest-object queries against them. Each query seeds its answer with an early list entry. It
 * then scans the rest of the list and keeps the active entry with the smallest Vector3.Distance to
 * the given position. Every call overwrites the result and distance fields, so callers should use
 * the return value.
 */
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    public static AIManager Instance;
    public List<Ninja> ninjas;
    public List<GameObject> greenPieces;
    public List<WalkingTree> trees;
    float nearestDistance;
    float tempDistance;
    Ninja nearestNinja;
    float nearestGreenPieceDistance;
    float tempNearestDistance;
    Transform nearestGreenPiece;
    float nearestTreeDistance;
    float tempTreeDistance;
    Transform nearestTree;

    /// <summary>
    /// The first instance to wake becomes Instance; a later one removes only this component and
    /// leaves its GameObject in place.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    /// <summary>
    /// With isNinja true, entries whose ninjaName equals myName are skipped, so a ninja does not
    /// find itself in the scan; with false, every active ninja counts. The list needs one entry, or
    /// two when myName matches the first ninja's name.
    /// </summary>
    public Ninja requestClosestNinja(Vector3 myPosition, string myName, bool isNinja)
    {
        if (isNinja)
        {
            // The seed is taken without an activeSelf check and stands unless an active ninja from
            // index 1 on is strictly closer. Example: seed at distance 5, index 1 inactive at 3,
            // index 2 active at 4 returns index 2.
            if (myName == ninjas[0].ninjaName)
            {
                nearestNinja = ninjas[1];
                nearestDistance = Vector3.Distance(ninjas[1].transform.position, myPosition);
            }
            else
            {
                nearestNinja = ninjas[0];
                nearestDistance = Vector3.Distance(ninjas[0].transform.position, myPosition);
            }

            for (int i = 1; i < ninjas.Count; i++)
            {
                if (ninjas[i].ninjaName != myName)
                {
                    if (ninjas[i].gameObject.activeSelf)
                    {
                        tempDistance = Vector3.Distance(ninjas[i].transform.position, myPosition);
                        if (tempDistance < nearestDistance)
                        {
                            nearestNinja = ninjas[i];
                            nearestDistance = tempDistance;
                        }
                    }
                }
            }
        }
        else
        {
            nearestNinja = ninjas[0];
            nearestDistance = Vector3.Distance(ninjas[0].transform.position, myPosition);

            for (int i = 1; i < ninjas.Count; i++)
            {
                if (ninjas[i].gameObject.activeSelf)
                {
                    tempDistance = Vector3.Distance(ninjas[i].transform.position, myPosition);
                    if (tempDistance < nearestDistance)
                    {
                        nearestNinja = ninjas[i];
                        nearestDistance = tempDistance;
                    }
                }
            }
        }

        return nearestNinja;
    }

    public Transform requestClosestGreenPiece(Vector3 myPosition)
    {
        // Same pattern: the first piece seeds the result whether active or not, and ties keep the
        // earlier entry because the comparison is strict.
        nearestGreenPiece = greenPieces[0].transform;
        nearestGreenPieceDistance = Vector3.Distance(myPosition, nearestGreenPiece.position);
        for (int i = 1; i < greenPieces.Count; i++)
        {
            if (greenPieces[i].activeSelf)
            {
                tempNearestDistance = Vector3.Distance(greenPieces[i].transform.position, myPosition);
                if (tempNearestDistance < nearestGreenPieceDistance)
                {
                    nearestGreenPiece = greenPieces[i].transform;
                    nearestGreenPieceDistance = tempNearestDistance;
                }
            }
        }

        return nearestGreenPiece;
    }

    public Transform requestClosestTree(Vector3 myPosition)
    {
        nearestTree = trees[0].transform;
        nearestTreeDistance = Vector3.Distance(myPosition, nearestTree.position);
        for (int i = 1; i < trees.Count; i++)
        {
            // Distance is computed for every tree, but only active trees can replace the seed.
            tempTreeDistance = Vector3.Distance(trees[i].transform.position, myPosition);
            if (trees[i].gameObject.activeSelf && tempTreeDistance < nearestTreeDistance)
            {
                nearestTree = trees[i].transform;
                nearestTreeDistance = tempTreeDistance;
            }
        }
        return nearestTree;
    }
}
