/*
 * Adapts two delegates to WPF's ICommand. Execute runs ExecuteHandler when one is set, and
 * CanExecute is true when no CanExecuteHandler is set. The owner calls RaiseCanExecuteChanged to
 * make bound controls ask CanExecute again; the event is raised with null arguments.
 */
using System;
using System.Windows.Input;

namespace Lorvolin.FaceMatching.AlarmPlugin.Utilitys
{
    public class DelegateCommand : ICommand
    {
        public Action<object> ExecuteHandler { get; set; }
        public Func<object, bool> CanExecuteHandler { get; set; }

        #region ICommand メンバー

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            if (CanExecuteHandler == null)
                return true;
            return CanExecuteHandler(parameter);
        }

        public void Execute(object parameter)
        {
            if (ExecuteHandler != null)
                ExecuteHandler(parameter);
        }

        #endregion ICommand メンバー

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
                CanExecuteChanged(this, null);
        }
    }
}
