/// <summary>
/// Counts running tasks so a coroutine can wait for all of them. A task may report completion
/// before its AddTask (a target already in reach calls back at once), so the count is signed.
/// </summary>
public class RoutineWaiter {
	public delegate void TaskCompleteDelegate();

	private int m_Count;

	public void AddTask() {
		m_Count++;
	}

	public void OnTaskComplete() {
		m_Count--;
	}

	public bool IsCompleted() {
		return m_Count <= 0;
	}
}
