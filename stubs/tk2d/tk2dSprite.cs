// Stand-in for 2D Toolkit's tk2dSprite: a plain sprite with the state of tk2dBaseSprite.
using UnityEngine;

public class tk2dSprite : tk2dBaseSprite
{
}
