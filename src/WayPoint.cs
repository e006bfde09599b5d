using UnityEngine;

/// <summary>
/// Holds the child waypoints of this object as a chain in hierarchy order, kept static for
/// GetForwardDirection.
/// </summary>
public class WayPoint : MonoBehaviour
{

    private static WayPointInfo[] wpi;
    public static Vector3 resultDirection;
    public static int resultWpIdx;

    public void Start()
    {
        Transform[] childTrans = GetComponentsInChildren<Transform>();
        // Index 0 of GetComponentsInChildren is this object's own transform, so it is skipped and
        // the children start at index 1.
        wpi = new WayPointInfo[childTrans.Length - 1];

        for (int i = 0; i < wpi.Length; i++)
        {
            wpi[i].currentPos = childTrans[i + 1].position;
            // Clamped so the first point's pre and the last point's next point back to themselves.
            wpi[i].pre = Mathf.Max(i - 1, 0);
            wpi[i].next = Mathf.Min(i + 1, wpi.Length - 1);
        }
    }

    public void Update()
    {
    }

    public static Vector3 GetForwardDirection(Vector3 src, Vector3 targ)
    {
        if (wpi != null)
        {
            // Both points are flattened to the height of the first waypoint so only horizontal
            // distance counts.
            targ.y = wpi[0].currentPos.y;
            src.y = wpi[0].currentPos.y;

            resultDirection = targ - src;//default direction to targ
            //den close to targ, direct to follow targ
            if (resultDirection.sqrMagnitude <= 15.0f * 15.0f)
            {
                return resultDirection;
            }

            //if simply direct will collide to obstacle
            if (Physics.Linecast(src, targ))
            {
                RaycastHit hit;
                int srcWayPointIdx = GetNearestWayPoint(src);
                int targWayPointIdx = GetNearestWayPoint(targ);

                if (srcWayPointIdx < 0 || targWayPointIdx < 0)//can not find nearest way point
                {
                    resultDirection = targ - src;
                }
                else if (srcWayPointIdx < targWayPointIdx)//src is lower than target
                {
                    // If the step to the next point is blocked, the mover heads to its own nearest
                    // point first.
                    if (Physics.Linecast(src, wpi[wpi[srcWayPointIdx].next].currentPos, out hit))//hit other point
                    {
                        resultDirection = wpi[srcWayPointIdx].currentPos - src;//current way point as the direction
                    }
                    else
                    {
                        resultDirection = wpi[wpi[srcWayPointIdx].next].currentPos - src;//next way point as the direction
                    }
                }
                else if (srcWayPointIdx > targWayPointIdx)//src is higher than target 
                {
                    if (Physics.Linecast(src, wpi[wpi[srcWayPointIdx].pre].currentPos))//hit other point
                    {
                        resultDirection = wpi[srcWayPointIdx].currentPos - src;//current way point as the direction
                    }
                    else
                    {
                        resultDirection = wpi[wpi[srcWayPointIdx].pre].currentPos - src;//pre way point as the direction
                    }
                }
                else
                {
                    resultDirection = wpi[srcWayPointIdx].currentPos - src;//current way point as the direction
                }

            }
            else//it's safe to direct to targ
            {
                resultDirection = targ - src;
            }

        }
        else//default direction to targ
        {
            resultDirection = targ - src;
        }
        return resultDirection;
    }

    /// <summary>
    /// Returns the closest waypoint within 25 units that has a clear line to src, or -1 when there
    /// is none.
    /// </summary>
    private static int GetNearestWayPoint(Vector3 src)
    {
        int distance = 65535;
        int xRange = 25;//range x is between -25.0 ~ 25.0
        int distanceRange = 625;//distance range between 25.0, the square is 25.0^2 = 625

        resultWpIdx = -1;
        for (int i = 0; i < wpi.Length; i++)
        {
            // A cheap box test on x and y, each within 25, before any squared distance is
            // computed.
            if (Mathf.Abs(src.x - wpi[i].currentPos.x) > xRange || Mathf.Abs(src.y - wpi[i].currentPos.y) > xRange)//narrow down the x and y gap firstly
            {
                continue;
            }
            //Calcluate the distance and rule out that the point which hasn't any line to src unit
            float curDistance = (src - wpi[i].currentPos).sqrMagnitude;
            if (curDistance > distanceRange || curDistance > distance)//distance greater than 25.0 or not nearer
            {
                continue;
            }
            if (Physics.Linecast(src, wpi[i].currentPos))//will can a obstacle, not choose him
            {
                continue;
            }

            // Stored as an int after truncation, so a later point within one squared unit of the
            // best can still replace it.
            distance = (int)curDistance;
            resultWpIdx = i;
        }
        return resultWpIdx;
    }


}
