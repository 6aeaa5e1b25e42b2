/*
 * Base for popups that track an open state. Open and Close set IsOpen, run the subclass hook that
 * shows or hides the visuals, and only then raise Opened or Closed, so listeners see the change
 * already applied.
 */
using System;

namespace Zalvitor
{
    public abstract class DialogBase
    {
        public event EventHandler Opened;
        public event EventHandler Closed;

        /// <summary>
        /// Set before the hook runs, so subclass hooks already see the new value.
        /// </summary>
        public bool IsOpen;

        protected abstract void OnOpened();

        protected abstract void OnClosed();

        protected void NotifyOpened()
        {
            if(Opened != null)
            {
                Opened.Invoke(this, EventArgs.Empty);
            }
        }

        protected void NotifyClosed()
        {
            if(Closed != null)
            {
                Closed.Invoke(this, EventArgs.Empty);
            }
        }

        public void Open()
        {
            IsOpen = true;
            OnOpened();
            NotifyOpened();
        }

        public void Close()
        {
            IsOpen = false;
            OnClosed();
            NotifyClosed();
        }
    }
}
