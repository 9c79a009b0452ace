using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace CogUiFramework.Services
{
    /// <summary>
    /// Class that allows you to override the cursor
    /// </summary>
    public class OverrideCursor : IDisposable
    {
        /// <summary>
        /// Instantiates the override
        /// </summary>
        /// <param name="changeToCursor">New cursor to use</param>
        public OverrideCursor(Cursor changeToCursor)
        {
            // The stack is static and shared by every instance, so nested overrides must be
            // disposed in reverse order of creation for each restore to land on the right cursor.
            CursorStack.Push(changeToCursor);

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Mouse.OverrideCursor != changeToCursor)
                    Mouse.OverrideCursor = changeToCursor;
            });
        }
        /// <summary>
        /// Restores back to the previous cursor
        /// </summary>
        public void Dispose()
        {
            CursorStack.Pop();
            // An empty stack yields null, which clears the override and returns control of the
            // cursor to the elements themselves.
            var cursor = CursorStack.Count > 0 ? CursorStack.Peek() : null;

            // Mouse.OverrideCursor must be set on the UI thread, so the change is marshalled
            // through the application dispatcher.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (Mouse.OverrideCursor != cursor)
                    Mouse.OverrideCursor = cursor;
            });
        }

        private static readonly Stack<Cursor> CursorStack = new Stack<Cursor>();
    }
}
