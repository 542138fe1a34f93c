/*
 * Trigger that sets each entering enemy's movement target to the lure's parent and clears that
 * target again when the enemy leaves.
 */
using System.Collections.Generic;
using UnityEngine;

public class DecoyLure : MonoBehaviour
{
    List<SimpleEnemyMovement> affectedMovement = new List<SimpleEnemyMovement>();
    /// <summary>
    /// inArea and affectedMovement are parallel lists in which one index pairs a collider with its
    /// movement component, so they are always added to and removed from together.
    /// </summary>
    List<Collider> inArea = new List<Collider>();
    void OnTriggerEnter(Collider other)
    {
        if (!inArea.Contains(other)) {
            // A collider without SimpleEnemyMovement throws on the target assignment, and the
            // empty catch skips it before either list changes.
            try
            {
                SimpleEnemyMovement simpleEnemyMovement = other.GetComponent<SimpleEnemyMovement>();
                simpleEnemyMovement.target = transform.parent;
                inArea.Add(other);
                affectedMovement.Add(simpleEnemyMovement);
            } catch { }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (inArea.Contains(other))
        {
            try
            {
                int exitingColliderIndex = inArea.IndexOf(other);
                affectedMovement[exitingColliderIndex].target = null;
                affectedMovement.RemoveAt(exitingColliderIndex);
                inArea.RemoveAt(exitingColliderIndex);
            }
            catch { }
        }
    }
}
