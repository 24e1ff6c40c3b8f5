/*
 * Turns damage hits into behaviour-tree blackboard flags: a hit on a head collider sets the death
 * flag, and a hit on a body collider sets the hit flag. Both checks use the death value read
 * before either write, so once death is true, later hits change nothing.
 */
using System.Linq;
using HurricaneVR.Framework.Components;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

public class CollisionTutorialTargetTree : MonoBehaviour {
    [SerializeField] private BehaviourTreeOwner treeOwner;
    [SerializeField] private Collider[] head;
    [SerializeField] private Collider[] body;
    [SerializeField] private string nameVariableHit;
    [SerializeField] private string nameVariableDeath;

    public void OnHit(HVRDamageProvider damageProvider, RaycastHit hit) {
        Debug.Log(hit.collider.name);
        var blackboardVariables = treeOwner.behaviour.blackboard.variables;
        var targetIsDeath = (bool) blackboardVariables[nameVariableDeath].value;
        if (head.Contains(hit.collider) && targetIsDeath is false) {
            blackboardVariables[nameVariableDeath].SetValueBoxed(true);
        }

        if (body.Contains(hit.collider) && targetIsDeath is false) {
            blackboardVariables[nameVariableHit].SetValueBoxed(true);
        }
        
    }
}
