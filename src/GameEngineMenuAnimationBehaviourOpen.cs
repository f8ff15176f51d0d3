using UnityEngine;

public class GameEngineMenuAnimationBehaviourOpen : StateMachineBehaviour
{
  bool didOpen;

  /// <summary>
  /// The open callback fires on entry; the flag resets so the opened callback can fire again on
  /// each entry.
  /// </summary>
  override public void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
  {
    // Get the proper script. Is not always the animator go (is multiple go where each go has a different part of the multi-animator),
    // but the script will always exist and be the proper one on the animator go.
    GameEngineMenu menu = animator.GetComponent< Menu >();
    menu._OnMenuOpen();

    didOpen = false;
    animator.SetBool("DidOpen", false);
  }

  override public void OnStateUpdate( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
  {
    // normalizedTime reaches 1 at the end of the first loop; the flag makes the opened callback
    // fire once, not on every later update.
    if( stateInfo.normalizedTime >= 1 && !didOpen )
    {
      // Get the proper script. Is not always the animator go (is multiple go where each go has a different part of the multi-animator),
      // but the script will always exist and be the proper one on the animator go.
      GameEngineMenu menu = animator.GetComponent< Menu >();
      menu._OnMenuOpened();

      didOpen = true;
      animator.SetBool("DidOpen", true);
    }
  }
}
