/*
 * Declares an empty animator state behaviour that adds no logic of its own.
 */
using UnityEngine;

public class JumpTypeSaltoForward : StateMachineBehaviour
{
}
