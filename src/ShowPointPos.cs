/*
 * Draws an editor gizmo at each direct child of this object, colored by a word in the child's name
 * and shaped by _type. Names are matched case-sensitively in the order enemy, special, boss,
 * player, and the first match wins. _spawnType is a field, so a child matching none keeps the type
 * left by the previous child.
 */
using System;
using UnityEngine;

public class ShowPointPos : MonoBehaviour
{
    public SpawnType _type = SpawnType.TRUNK;
    private enum SpawnPointType
    {
        NORMAL_ENEMY,
        SPECIAL_ENEMY,
        BOSS,
        PLAYER
    }
    private SpawnPointType _spawnType;
    public enum SpawnType
    {
        TRUNK,
        BRANCH
    }

    void OnDrawGizmos()
    {
        foreach (Transform childPos in this.transform)
        {
            Gizmos.color = new Color(1, 1, 1, 1); //white

            // A name such as "special_enemy" contains "enemy" and so draws as a normal enemy, not
            // a special one.
            if (childPos.gameObject.name.Contains("enemy"))
            {
                _spawnType = SpawnPointType.NORMAL_ENEMY;
            }
            else if (childPos.gameObject.name.Contains("special"))
            {
                _spawnType = SpawnPointType.SPECIAL_ENEMY;
            }
            else if (childPos.gameObject.name.Contains("boss"))
            {
                _spawnType = SpawnPointType.BOSS;
            }
            else if (childPos.gameObject.name.Contains("player"))
            {
                _spawnType = SpawnPointType.PLAYER;
            }

            // The color set at the top of the loop is always replaced here.
            switch (_spawnType)
            {
                case SpawnPointType.NORMAL_ENEMY:
                    Gizmos.color = new Color(1, 1, 1, 1); //white
                    break;
                case SpawnPointType.SPECIAL_ENEMY:
                    Gizmos.color = new Color(0, 1, 1, 1); //bluegreen
                    break;
                case SpawnPointType.BOSS:
                    Gizmos.color = new Color(1, 0, 0, 1); //red
                    break;
                case SpawnPointType.PLAYER:
                    Gizmos.color = new Color(0, 1, 0, 1); //green
                    break;
                default:
                    Gizmos.color = new Color(1, 1, 1, 1); //white
                    break;
            }

            Vector3 size = new Vector3(1, 1, 1);
            float radius = 0.3f;
            // BRANCH points draw as spheres of radius 0.3; TRUNK points draw as unit cubes.
            if (_type == SpawnType.BRANCH)
            {
                Gizmos.DrawSphere(childPos.position, radius);
            }
            else
            {
                Gizmos.DrawCube(childPos.position, size);
            }

        }
    }

}
