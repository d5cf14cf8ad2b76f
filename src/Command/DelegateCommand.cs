/*
 * Two commands that wrap delegates. The plain one ignores the command parameter. The generic one
 * converts the parameter to T before calling both the check and the action. Without a check
 * delegate, CanExecute is always true.
 */
using System;

namespace ZalveLia.Command
{
    /// <summary>
    /// 引数なしのアクションを実行するコマンド
    /// </summary>
    public class DelegateCommand : CommandBase
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute();
        }

        public override void Execute(object parameter)
        {
            _execute();
        }
    }

    /// <summary>
    /// 引数付きのアクションを実行するコマンド（XAMLから文字列で渡された引数は型変換する）
    /// </summary>
    public class DelegateCommand<T> : CommandBase
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public override bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(ToParameter(parameter));
        }

        public override void Execute(object parameter)
        {
            _execute(ToParameter(parameter));
        }

        /// <summary>
        /// Null becomes default(T), so a value type gets 0 or false. A value already of type T
        /// passes through unchanged. Anything else, such as the string "1" from XAML for an int,
        /// goes through Convert.ChangeType, which throws when the value cannot be converted.
        /// </summary>
        private static T ToParameter(object parameter)
        {
            if (parameter == null)
            {
                return default(T);
            }
            if (parameter is T value)
            {
                return value;
            }
            return (T)Convert.ChangeType(parameter, typeof(T));
        }
    }
}
