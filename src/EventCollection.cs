/*
 * An empty subclass that adds nothing to GameEnginePlayerAccountTitleDataEventCollection.
 */
using UnityEngine;

public class EventCollection : GameEnginePlayerAccountTitleDataEventCollection
{
}
