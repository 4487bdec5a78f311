/*
 * Turns two settable delegates into an ICommand, passing the parameter to the action and the
 * availability check; callers must call RaiseCanExecuteChanged when availability changes.
 */
using System;
using System.Windows.Input;
namespace Lorvolin.FaceMatching.Utilitys
{
	public class DelegateCommand : ICommand
	{
		public Action<object> ExecuteHandler { get; set; }
		public Func<object, bool> CanExecuteHandler { get; set; }

		public event EventHandler CanExecuteChanged;
		public bool CanExecute(object parameter)
		{
			// With no CanExecuteHandler set, the command is always enabled.
			return this.CanExecuteHandler == null || this.CanExecuteHandler(parameter);
		}
		public void Execute(object parameter)
		{
			if (this.ExecuteHandler != null)
			{
				this.ExecuteHandler(parameter);
			}
		}
		public void RaiseCanExecuteChanged()
		{
			if (this.CanExecuteChanged != null)
			{
				this.CanExecuteChanged(this, null);
			}
		}
	}
}
