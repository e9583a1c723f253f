/*
 * Synchronous ICommand that runs an Action on Execute, gated by an optional predicate; without a
 * predicate CanExecute always returns true.
 */
using System;
using System.Windows.Input;

namespace CyviVex.Common
{
	public class BasicCommand : ICommand
	{
		public event EventHandler CanExecuteChanged;

		private readonly Action<object> execute;
		private readonly Predicate<object> predicate;

		public static ICommand NullCommand
		{
			get { return new BasicCommand( _ => { } ); }
		}

		public BasicCommand( Action<object> execute )
		{
			this.execute = execute;
		}

		public BasicCommand( Action<object> execute, Predicate<object> predicate )
		{
			this.execute = execute;
			this.predicate = predicate;
		}

		public bool CanExecute( object arg )
		{
			return predicate == null || predicate( arg );
		}

		public void Execute( object arg )
		{
			execute?.Invoke( arg );
		}

		/// <summary>
		/// Nothing raises this automatically; call it when the predicate's inputs change so bound
		/// controls requery CanExecute.
		/// </summary>
		public void OnCanExecuteChanged()
		{
			CanExecuteChanged?.Invoke( this, EventArgs.Empty );
		}
	}
}
