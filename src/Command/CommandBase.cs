/*
 * A do-nothing ICommand base: CanExecute always returns true, Execute does nothing, and
 * CanExecuteChanged drops every subscriber, so it never fires.
 */
using System;
using System.Windows.Input;

namespace ZalveLia.Command
{
    public class CommandBase : ICommand
    {
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public virtual bool CanExecute(object parameter)
        {
            return true;
        }

        public virtual void Execute(object parameter)
        {
        }
    }
}
