/*
 * Shows a tag button with the main and sub character portraits, each tinted by its character's
 * property, and swaps them when clicked. Init hides the button when there is no sub character.
 * Otherwise a click fires the Click animation only while the unit manager permits tagging and at
 * least 0.5 s after the last accepted click. That animation's event, OnAnimActive, swaps the
 * portraits and performs the tag.
 */
using UnityEngine;

public class CharacterChange : MonoBehaviour 
{
  public tk2dSprite mainSprite;
  public tk2dSprite subSprite;
  
  public tk2dSpriteAnimator tagAni1;
  public tk2dSpriteAnimator tagAni2;
	
  private bool click = false;
  
  /// <summary>
  /// Starts above the 0.5 s cooldown so the first click is accepted at once.
  /// </summary>
  private float durationTime = 1f;
  
  private float tagTime = 1f;
  
  public Animator animator;
  
  private int mainCharIndex;
  
  private int subCharIndex;
  
  
  public float TagTime
  { get { return tagTime; } }
  
  public void Init()
  {
    mainCharIndex = DataManager.Instance.GetInGameData.mainCharIndex;
    subCharIndex = DataManager.Instance.GetInGameData.subCharIndex;
    
    if(subCharIndex <= 0)
    {
      gameObject.SetActive(false);
      return;
    }
    
    mainSprite.SetSprite("Tag_" + mainCharIndex);
    subSprite.SetSprite("Tag_" + subCharIndex);  
    
    Properties(tagAni1.GetComponent<tk2dSprite>(), mainCharIndex);
    Properties(tagAni2.GetComponent<tk2dSprite>(), subCharIndex);
  }
  
	private void OnEnable()
  {
	  if (DataManager.Instance == null) return;
  }
 
  void Update()
  {
    durationTime += GameTimer.smoothDeltaTime;
    tagTime += GameTimer.smoothDeltaTime;
  }
  
  void OnClicked()
  {
    if(!UnitControlManager. Instance.TagAble)
      return;
    
    // tagTime resets even when the cooldown drops the click, so TagTime measures time since the
    // last permitted click attempt.
    tagTime = 0f;
    if(durationTime <= 0.5f)
      return;
    
    durationTime = 0f;
    tagTime = 0f;
    
    animator.SetTrigger("Click");
    
    GameSceneManager.Instance.gameSound.PlayOneShotAudio("Click_team", eSoundType.FX);
  }
  
  /// <summary>
  /// Called from the click animation; click flips each time and the main and sub sprites swap.
  /// </summary>
  void OnAnimActive()
  {
    click = !click;
    if(click == true)
    {
      MainCharacter("Tag_" + subCharIndex, "Tag_" + mainCharIndex, false);
    }
    else
    {
      MainCharacter("Tag_" + mainCharIndex, "Tag_" + subCharIndex, true);
    }
    
    UnitControlManager.Instance.TagCharacter();
  }
  
  void MainCharacter(string mainSpriteName, string subSpriteName, bool click)
  {
    mainSprite.SetSprite(mainSpriteName);
    subSprite.SetSprite(subSpriteName);
  }
  
  void Properties(tk2dSprite sprite, int index)
  {
    // Property 1 tints the sprite (255, 90, 90) and property 2 tints it (86, 176, 253); any other
    // value keeps its colour.
    int propertyType = DataManager.Instance.GetCharacterUnitData(index).PropertyIndex;
    
    switch (propertyType)
    {
      case 1:
        CaculationColor(sprite, 255f, 90f, 90f);
        break;

      case 2:
        CaculationColor(sprite, 86f, 176f, 253f);
        break;

      default:
        break;
    }
  }
  
  void CaculationColor(tk2dSprite sprite, float r, float g, float b)
  {
    // Channels are given in 0–255 and divided into Unity's 0–1 range, e.g. 90 becomes about 0.35;
    // alpha is kept.
    Color color = sprite.color;
    color.r = r / 255f;
    color.g = g / 255f;
    color.b = b / 255f;
    sprite.color = color;
  }
}
