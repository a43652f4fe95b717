/*
 * Wraps an Action as a named function. Do runs the stored delegate synchronously, so any exception
 * it throws reaches the caller.
 */
using System;

namespace Utilities.ModuleStructure.Functions
{
    public class ActionFunction : Function
    {
        #region Fields

        private readonly Action _doDelegate;

        #endregion

        #region Methods

        public void Do()
        {
            _doDelegate();
        }

        public ActionFunction(string systemName, Action doDelegate)
            : base(systemName)
        {
            _doDelegate = doDelegate;
        }

        #endregion
    }
}
