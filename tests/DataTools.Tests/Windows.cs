using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DataTools.Tests
{
	/// <summary>
	/// Acts on the windows a call opens: each time a new window is on screen, the next action is
	/// given it (click a button, fill a step, close it); the types of the windows seen are kept.
	/// </summary>
	sealed class Windows : IDisposable
	{
		readonly Timer timer = new Timer();
		readonly Queue<Action<Form>> actions;
		readonly HashSet<Form> seen = new HashSet<Form>();
		internal readonly List<string> Opened = new List<string>();
		Exception error;

		internal Windows(params Action<Form>[] actions)
		{
			this.actions = new Queue<Action<Form>>(actions);
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible && seen.Add(form))
					{
						Opened.Add(form.GetType().Name);
						// Run from the window's message loop, not inside this tick: a window the action
						// opens in turn is then seen by the next tick.
						Action<Form> action = this.actions.Count > 0 ? this.actions.Dequeue() : Close;
						form.BeginInvoke((MethodInvoker)delegate
						{
							try
							{
								action(form);
							}
							catch (Exception e)
							{
								error = error ?? e;
							}
							// A window the action left open (a wizard that could not finish) closes.
							if (!form.IsDisposed && form.Visible)
							{
								form.Close();
							}
						});
						return;
					}
				}
			};
			timer.Start();
		}

		internal static void Close(Form form)
		{
			form.Close();
		}

		/// <summary>Answers a message box (or any modal window) with the given result.</summary>
		internal static Action<Form> Answer(DialogResult result)
		{
			return form => form.DialogResult = result;
		}

		internal static Action<Form> Click(string button)
		{
			return form => Find<Button>(form, button).PerformClick();
		}

		internal static T Find<T>(Control window, string name) where T : Control
		{
			Control[] found = window.Controls.Find(name, true);
			if (found.Length == 0)
			{
				throw new InvalidOperationException(window.GetType().Name + " has no " + name);
			}
			return (T)found[0];
		}

		/// <summary>Stops watching; an action that failed fails the test here.</summary>
		public void Dispose()
		{
			timer.Dispose();
			if (error != null)
			{
				throw new InvalidOperationException("A window action failed", error);
			}
		}
	}
}
