/// <summary>
/// How an event match came about; sent by name to the server with the event's start and finish.
/// </summary>
public enum EventReason
{
	Idle,
	Random,
	Revenge,
	Challenge,
	Simulate
}
