/*
 * Sends a movement direction to registered receivers at a fixed interval while active.
 * BeginToFinding stores the source and target, adds the receiver and starts a coroutine. On each
 * pass the coroutine either sends a zero vector, when the source is already within the keep
 * distance, or asks WayPoint for a direction, normalizes it and hands it to the receivers by
 * reference. EndPathFinding clears the flag and the receivers, and the loop leaves on its next
 * wake-up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PathFind : MonoBehaviour
{
    private enum TRACE_MODE
    {
        BY_POINT,
        BY_TRANSFORM
    }
    private bool _beActive = false;
    private float _msgFrequency = 0f;
    private float _targDistance = 0f;
    private float _targDistanceSqrt = 0f;

    private Transform _srcTransform;
    private Transform _targTransform;
    public EventHandle CurrentDirection;

    private Vector3 _direction;

    public delegate void EventHandle(ref Vector3 direction);

    /// <summary>
    /// Begin the path finding
    /// </summary>
    /// <param name="src">src npc, always be self</param>
    /// <param name="targ">target npc, always be player</param>
    /// <param name="eventReceiver">Events function pointer</param>
    /// <param name="msgFrequency">message pass frequency</param>
    /// <param name="targDistance">keep distance between path finding obj and target</param>
    public void BeginToFinding(Transform src, Transform targ, EventHandle eventReceiver, float msgFrequency, float targDistance)
    {
        _beActive = true;
        _srcTransform = src;
        _targTransform = targ;
        // += adds to any receivers already registered, so a second call without EndPathFinding
        // keeps the earlier ones and starts a second coroutine.
        CurrentDirection += eventReceiver;
        _msgFrequency = msgFrequency;
        _targDistance = targDistance;
        // The square is stored so the loop can compare it with sqrMagnitude and skip a square
        // root; e.g. targDistance 2 is compared as 4.
        _targDistanceSqrt = _targDistance * _targDistance;
        StartCoroutine(PathFindingTransform());
    }

    public void EndPathFinding()
    {
        _beActive = false;
        CurrentDirection = null;
    }



    IEnumerator PathFindingTransform()
    {
        while (_beActive)
        {
            // Inside the keep distance the direction is zero, so receivers get a stop signal
            // instead of a move.
            if (_targDistanceSqrt > (_srcTransform.position - _targTransform.position).sqrMagnitude)
            {
                _direction = Vector3.zero;
            }
            else
            {
                _direction = WayPoint.GetForwardDirection(_srcTransform.position, _targTransform.position);
                // The WayPoint result is scaled to unit length before receivers see it.
                _direction.Normalize();
            }

            if (CurrentDirection != null)
            {
                CurrentDirection(ref _direction);
            }

            // The active flag is checked only after this wait, so up to one more interval passes
            // after EndPathFinding.
            yield return new WaitForSeconds(_msgFrequency);
        }
    }
}
