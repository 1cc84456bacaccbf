using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;

namespace UCT
{
    /// <summary>
    /// All commands share the static Caller, so only one runs at a time across every subclass.
    /// While it runs, executing that same command again is a cancel request. The static Setup,
    /// Cleanup and Cancellation actions must be assigned before any cancellable command executes.
    /// </summary>
    public class AsyncReadWriteCommand : ICommand
    {
        //Properties and Methods
        public int RadioID { get; protected set; }
        public int IOPoint { get; protected set; }
        
        public static Action CleanupCancellationAction
        {
            get;
            set;
        }
        public static Action SetupCancellationAction
        {
            get;
            set;
        }
        public static Action CancellationAction
        {
            get;
            set;
        }
        /// <summary>
        /// Shared by every command and checked first in CanExecute.
        /// </summary>
        public static bool Connected
        {
            get;
            set;
        }


        //Protected Properties
        protected static String prevConent { get; set; }
        /// <summary>
        /// The command now running, or null when idle.
        /// </summary>
        protected static AsyncReadWriteCommand Caller { get; set; }
        protected bool CanCancel { get; set; }
        protected Func<int, int, Task> _Delegate;


        /// <summary>
        /// An async delegate for doing read writes.  All async calls are awaited before the radio comm command is released.
        /// </summary>
        /// <param name="radioid">RadioID to use for the command (0 = none/scratch pad)</param>
        /// <param name="iopoint">IOPoint of the radio to call the command on (-1 for none)</param>
        /// <param name="canCancel">Is this command cancellable</param>
        /// <param name="executDelegate">The async task to complete</param>
        public AsyncReadWriteCommand(int radioid, int iopoint, bool canCancel, Func<int, int, Task> executDelegate)
        {
            this.RadioID = radioid;
            this.IOPoint = iopoint;
            this._Delegate = executDelegate;
            this.CanCancel = canCancel;
        }

        #region ICommand Members

        /// <summary>
        /// Caller is set before the first await, so a second click during the run reaches the
        /// cancel branch rather than starting another run. The requery makes other buttons re-check
        /// CanExecute and disable.
        /// </summary>
        public virtual async void Execute(Object param)
        {
            if (Caller == null)
            {
                Caller = this;
                Button tcast = null;

                //Force button states to refresh (manually force until MS fixes their class.)
                CommandManager.InvalidateRequerySuggested();


                if (CanCancel)
                {
                    SetupCancellationAction();
                }

                //allows for in place Content Changes
                if (param != null && param is Button)
                {
                    tcast = param as Button;
                    // The button text is kept in a static field shared by all commands and put
                    // back after the delegate finishes. Content goes through ToString, so
                    // non-string content returns as its text.
                    prevConent = tcast.Content.ToString();
                    if (CanCancel)
                    {
                        tcast.Content = ViewModels.BaseVM.CancelVerbiage;
                    }
                    else
                    {
                        tcast.Content = "Please wait";
                    }

                }

                try
                {
                    await _Delegate(RadioID, IOPoint);
                }
                finally
                {
                    //allows for in place Content restore
                    if (tcast != null)
                    {
                        tcast.Content = prevConent;
                    }
                    // Caller is cleared before the cleanup and the final requery, so CanExecute
                    // already sees the idle state, also when the delegate throws.
                    Caller = null;
                    if (CanCancel)
                    {
                        CleanupCancellationAction();
                    }

                    //Force button states to refresh (manually force until MS fixes their class.)
                    CommandManager.InvalidateRequerySuggested();
                }

            }
            else if (Caller == this && CanCancel)
            {
                // A running command that cannot be cancelled ignores further clicks.
                CancellationAction();
            }
        }

        /// <summary>
        /// A command is executable while connected and when no other command is running.
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public virtual bool CanExecute(Object param)
        {
            // True only while connected, and then only when idle or for the running command
            // itself, which keeps its button enabled as a cancel button.
            bool retVal;

            retVal = Connected;

            if (retVal)
            {
                if (Caller == null)
                {
                    retVal = true;
                }
                else if (Caller != null && this == Caller)
                {
                    retVal = true;
                }
                else
                {
                    retVal = false;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Subscribers hang on CommandManager.RequerySuggested, so they are told whenever
        /// InvalidateRequerySuggested is called in Execute.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        #endregion
    }

    /// <summary>
    /// Same flow as the base, but RefreshAction runs after the delegate. RefreshAction must be
    /// assigned.
    /// </summary>
    public class AsyncReadWriteWithRefreshCommand
        : AsyncReadWriteCommand
    {
        public Action RefreshAction
        {
            get;
            set;
        }

        public AsyncReadWriteWithRefreshCommand(int radioid, int iopoint, bool canCancel, Func<int, int, Task> executDelegate)
            : base(radioid, iopoint, canCancel, executDelegate)
        {

        }


        public override async void Execute(Object param)
        {
            if (Caller == null)
            {
                Button tcast = null;
                Caller = this;

                //Force button states to refresh (manually force until MS fixes their class.)
                CommandManager.InvalidateRequerySuggested();


                if (CanCancel)
                {
                    SetupCancellationAction();
                }

                //allows for in place Content Changes
                if (param != null && param is Button)
                {
                    tcast = param as Button;
                    prevConent = tcast.Content.ToString();
                    if (CanCancel)
                    {
                        tcast.Content = ViewModels.BaseVM.CancelVerbiage;
                    }
                    else
                    {
                        tcast.Content = "Please wait";
                    }

                }

                try
                {
                    await _Delegate(RadioID, IOPoint);

                    //Do refresh action 
                    RefreshAction();
                }
                finally
                {
                    //allows for in place Content restore
                    if (tcast != null)
                    {
                        tcast.Content = prevConent;
                    }
                    Caller = null;
                    if (CanCancel)
                    {
                        CleanupCancellationAction();
                    }

                    //Force button states to refresh (manually force until MS fixes their class.)
                    CommandManager.InvalidateRequerySuggested();
                }

            }
            else if (Caller == this && CanCancel)
            {
                CancellationAction();
            }
        }


    }

    /// <summary>
    /// Also requires IsConnectedOnDXM, which starts false.
    /// </summary>
    public class AsyncDXMCommand : AsyncParameterlessCommand
    {

        public static bool IsConnectedOnDXM
        {
            get;
            set;
        }

        static AsyncDXMCommand()
        {
            IsConnectedOnDXM = false;
        }


        public AsyncDXMCommand(bool canCancel, Func<Task> executDelegate) : base(canCancel, executDelegate)
        {

        }

        public override bool CanExecute(object param)
        {
            return IsConnectedOnDXM && base.CanExecute(param);
        }
    }



    /// <summary>
    /// Passes -1, -1 and a null delegate to the base. Execute is overridden to await AsyncMethod
    /// instead.
    /// </summary>
    public class AsyncParameterlessCommand : AsyncReadWriteCommand
    {
        protected Func<Task> AsyncMethod { get; set; }

        public AsyncParameterlessCommand(bool canCancel, Func<Task> actionToTake)
            : base(-1, -1, canCancel, null)
        {
            AsyncMethod = actionToTake;
        }

        public override async void Execute(object param)
        {
            if (Caller == null)
            {
                Caller = this;

                //Force button states to refresh (manually force until MS fixes their class.)
                CommandManager.InvalidateRequerySuggested();

                if (CanCancel)
                {
                    SetupCancellationAction();
                }


                Button tcast = null;
                //allows for in place Content Changes
                if (param != null && param is Button)
                {
                    tcast = param as Button;
                    prevConent = tcast.Content.ToString();
                    if (CanCancel)
                    {
                        tcast.Content = ViewModels.BaseVM.CancelVerbiage;
                    }
                    else
                    {
                        tcast.Content = "Please wait";
                    }
                }

                try
                {
                    await AsyncMethod();
                }
                finally
                {
                    //allows for in place Content restore
                    if (tcast != null)
                    {
                        tcast.Content = prevConent;
                    }
                    Caller = null;
                    if (CanCancel)
                    {
                        CleanupCancellationAction();
                    }

                    //Force button states to refresh (manually force until MS fixes their class.)
                    CommandManager.InvalidateRequerySuggested();
                }
            }
            else if (Caller == this && CanCancel)
            {
                CancellationAction();
            }
        }


    }

}
