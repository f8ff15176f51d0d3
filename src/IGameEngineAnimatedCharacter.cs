using UnityEngine;

/// <summary>
/// The owner of an animated character, told about each body part that turns into ragdoll.
/// </summary>
public interface IGameEngineAnimatedCharacter
{
	void EnableRagdollForBody(Rigidbody body, GameEngineAnimatedCharacter character);
}
