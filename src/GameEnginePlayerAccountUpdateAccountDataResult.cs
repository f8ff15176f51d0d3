/*
 * Declares an empty result type and an error holder carrying a message plus PlayFab error.
 */
using UnityEngine;


public class GameEnginePlayerAccountUpdateAccountDataResult
{

}


public class GameEnginePlayerAccountError
{
	public string errorMessage;
	public PlayFab.PlayFabError playFabError;
}
