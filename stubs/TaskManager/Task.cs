// Replacement for the outside TaskManager's Task: runs a coroutine on a hidden MonoBehaviour
// that survives scene loads. Running is true until the coroutine ends or Stop is called; a
// coroutine that yields a Task waits until it ends.
using System.Collections;
using UnityEngine;

namespace SoltaVex.ThirdParty.TaskManager
{
	public class Task : CustomYieldInstruction
	{
		private class TaskRunner : MonoBehaviour { }

		private static TaskRunner runner;
		private readonly IEnumerator coroutine;
		private bool stopped;

		public Task(IEnumerator c) : this(c, true) { }

		public Task(IEnumerator c, bool autoStart)
		{
			coroutine = c;
			if (autoStart) Start();
		}

		public bool Running { get; private set; }

		public override bool keepWaiting { get { return Running; } }

		public void Start()
		{
			Running = true;
			Engine.Hidden(ref runner, "TaskManager").StartCoroutine(CallWrapper());
		}

		public void Stop()
		{
			stopped = true;
			Running = false;
		}

		private IEnumerator CallWrapper()
		{
			while (!stopped && coroutine.MoveNext())
			{
				yield return coroutine.Current;
			}
			Running = false;
		}
	}
}
