using UnityEngine;

public class GameEngineMenuAnimationBehaviourClose : StateMachineBehaviour
{
  /// <summary>
  /// Entering the close state starts closing: input is blocked and close listeners run.
  /// </summary>
  override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
  {
    // Get the proper script. Is not always the animator go (is multiple go where each go has a different part of the multi-animator),
    // but the script will always exist and be the proper one on the animator go.
    GameEngineMenu menu = animator.GetComponent< Menu >();
    menu._OnMenuClose();
  }

  /// <summary>
  /// Leaving the close state counts as fully closed, which deactivates the menu object.
  /// </summary>
  override public void OnStateExit( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
  {
    // Get the proper script. Is not always the animator go (is multiple go where each go has a different part of the multi-animator),
    // but the script will always exist and be the proper one on the animator go.
    GameEngineMenu menu = animator.GetComponent< Menu >();
    menu._OnMenuClosed();
  }
}
