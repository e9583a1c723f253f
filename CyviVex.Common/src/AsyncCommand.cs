/*
 * Wraps a Task-returning delegate as a WPF ICommand: bindings call the fire-and-forget Execute,
 * while code can await ExecuteAsync for the same work. An optional predicate gates CanExecute, and
 * callers raise CanExecuteChanged themselves through OnCanExecuteChanged.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace CyviVex.Common
{
	public interface IAsyncCommand
	{
		Task ExecuteAsync( object arg );
	}

	public class AsyncCommand : ICommand, IAsyncCommand
	{
		public event EventHandler CanExecuteChanged;

		private readonly Func<object, Task> _execute;
		private readonly Predicate<object> _predicate;

		/// <summary>
		/// Each read builds a fresh command whose action completes at once.
		/// </summary>
		public static AsyncCommand NullCommand
		{
			get { return new AsyncCommand( async _ => { } ); }
		}

		public AsyncCommand( Func<object, Task> execute )
		{
			_execute = execute;
		}

		public AsyncCommand( Func<object, Task> execute, Predicate<object> predicate )
		{
			_execute = execute;
			_predicate = predicate;
		}

		/// <summary>
		/// Binds a fixed parameter: the wrapped action always receives parameter, whatever argument
		/// is passed later, while CanExecute still tests the passed argument.
		/// </summary>
		public AsyncCommand( AsyncCommand command, object parameter )
		{
			_execute = async _ => await command._execute( parameter );
			_predicate = command._predicate;
		}

		public bool CanExecute( object arg )
		{
			return _predicate == null || _predicate( arg );
		}

		public async void Execute( object arg )
		{
			await ExecuteAsync( arg );
		}

		public async Task ExecuteAsync( object arg = null )
		{
			await _execute( arg );
		}

		public void OnCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke( this, EventArgs.Empty );
		}
	}
}
