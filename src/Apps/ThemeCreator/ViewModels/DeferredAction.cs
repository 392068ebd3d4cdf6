/*
 * Runs an action on the WPF application dispatcher after a delay. The timer starts disabled, so
 * nothing runs until Defer is called, and each call to Defer restarts the countdown, so only the
 * last of a quick burst of calls fires. Dispose stops the timer.
 */
using System;
using System.Threading;
using System.Windows;


namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class DeferredAction : IDisposable
	{
		private Timer timer;

		public static DeferredAction Create(Action action)
		{
			if (action == null)
				throw new ArgumentNullException("action");

			return new DeferredAction(action);
		}

		private DeferredAction(Action action)
		{
			timer = new Timer((o) => { Application.Current.Dispatcher.Invoke(action); });
		}

		public void Defer(TimeSpan delay)
		{
			timer.Change(delay, Timeout.InfiniteTimeSpan);
		}

		public void Dispose()
		{
			if (timer != null)
			{
				timer.Dispose();
				timer = null;
			}
		}
	}
}
