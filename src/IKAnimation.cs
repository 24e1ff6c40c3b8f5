/*
 * Moves IK targets in discrete steps while leaving them planted between steps. Awake records each
 * target's world position as its fixed point, its local position as a rest offset, and a delay
 * from the timing list. LateUpdate pins every IK transform to its fixed point each frame. When the
 * object is more than distanceToStep from where Awake found it, StepTargets runs, and each target
 * that is far from its rest spot slides there in a nested coroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class IKTarget {
    public Transform IK;
    public Vector3 FixedPosition;
    public Vector3 OffsetPosition;
    public bool IsAnimation;

    public float Timing;
}

public class IKAnimation : MonoBehaviour {
    [SerializeField] private float distanceToStep;
    [SerializeField] private Transform body;
    [SerializeField] private List<IKTarget> targets;
    [SerializeField] private float timeAnimation;
    [SerializeField] private List<float> timing;

    private int timeIndex;

    private void Awake() {
        // Timing needs at least as many entries as there are targets, because each target reads
        // the entry at its own index.
        for (int i = 0; i < targets.Count; i++) {
            var target = targets[i];
            target.FixedPosition = target.IK.position;
            target.OffsetPosition = target.IK.localPosition;
            target.Timing = timing[i];
        }
        
        oldPos = transform.position;
    }

    private Vector3 oldPos;
    private float timeToNext = 0;

    private void LateUpdate() {
        if (Vector3.Distance(oldPos, transform.position) > distanceToStep) {
            StartCoroutine(StepTargets());
        }

        foreach (var target in targets) {
            target.IK.position = target.FixedPosition;
        }
    }

    private IEnumerator StepTargets() {
        foreach (var ikTarget in targets) {
            var origPosition = transform.position + ikTarget.OffsetPosition;
            Debug.DrawRay(origPosition, Vector3.up, Color.magenta);

            if (Vector3.Distance(ikTarget.FixedPosition, origPosition) > distanceToStep) {
                // A target steps only when it is not already moving and its Timing is zero or
                // below. Its next delay comes from the next timing entry, which wraps back to
                // index 0.
                if (ikTarget.IsAnimation == false && ikTarget.Timing <= 0) {
                    ikTarget.IsAnimation = true;

                    timeIndex++;
                    if (timeIndex >= timing.Count) {
                        timeIndex = 0;
                    }

                    ikTarget.Timing = timing[timeIndex];

                    IEnumerator MoveTarget()
                    {
                        var t = timeAnimation;
                        var oldPos = ikTarget.FixedPosition;
                        var newPos = origPosition;
                        // This shifts the goal distanceToStep past the rest spot, away from the
                        // old spot. With old z = 0, rest z = 1 and distanceToStep 0.5, the goal is
                        // z = 1.5.
                        Vector3 fixOffsetForward = ((oldPos - newPos).normalized) * distanceToStep;
                        newPos -= fixOffsetForward;

                        while (t >= 0) {
                            Debug.DrawRay(newPos, Vector3.up, Color.cyan);
                            // The lerp factor is elapsed seconds clamped at 1. With timeAnimation
                            // 0.5, the target gets only about halfway before the snap that follows
                            // the loop.
                            ikTarget.FixedPosition = Vector3.Lerp(oldPos, newPos, timeAnimation - t);
                            t -= Time.deltaTime;

                            yield return null;
                        }

                        ikTarget.FixedPosition = newPos;

                        yield return null;
                        ikTarget.IsAnimation = false;
                    }

                    StartCoroutine(MoveTarget());
                }

                // Each far target waits timeAnimation before the next one is checked, and Timing
                // drops by only one frame's delta per pass.
                yield return new WaitForSeconds(timeAnimation);
                ikTarget.Timing -= Time.deltaTime;
            }

            ikTarget.IK.position = ikTarget.FixedPosition;
        }
    }
}
