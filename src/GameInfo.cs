/*
 * Plain mutable container holding a level, a life count and three float attack values.
 */
using UnityEngine;

public class GameInfo
{
    public int level;
    public int life;
    public float attackPower;
    public float attackSpeed;
    public float propertyPower;
}
