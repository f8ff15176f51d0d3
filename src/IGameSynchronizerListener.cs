using UnityEngine;

/// <summary>
/// Receives the match events of GameSynchronizer.listeners; Game is the listener of a level scene.
/// </summary>
public interface IGameSynchronizerListener
{
    /// <summary>Both players are ready; the match clock may run.</summary>
    void OnStartMatch();

    /// <summary>The local player leaves the level scene.</summary>
    void OnLeaveGame();

    /// <summary>Both players skipped the intro; count down, then call GameSynchronizer.PlayerReady.</summary>
    void OnStartCountdown();

    /// <summary>A taunt clip plays; return true when the listener took care of the music volume.</summary>
    bool OnTauntSound(AudioClip clip);
}
