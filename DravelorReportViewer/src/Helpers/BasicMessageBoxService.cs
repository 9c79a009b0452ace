/*
 * Shows WPF message boxes on the thread of the dispatcher given at construction, blocking the
 * caller until the user answers. It maps between the app's MsgBox enums and WPF's with plain
 * casts.
 */
using System.Windows;
using System.Windows.Threading;
using DravelorReportViewer.Interfaces;

namespace DravelorReportViewer.Helpers
{
    public class BasicMessageBoxService : IMessageBoxService
    {
        private readonly Dispatcher _dispatcher;        

        public BasicMessageBoxService(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        public MsgBoxResult ShowWithResult(object? ownerWindow
                        , string message
                        , string title
                        , MsgBoxButton button
                        , MsgBoxImage image)
        {
            if (_dispatcher is null) return MsgBoxResult.None;   // Should never happend

            MsgBoxResult result = MsgBoxResult.None;

            // Invoke is synchronous, so result is filled in before the method returns; the value
            // the lambda returns is dropped, and only the captured variable carries the answer.
            _dispatcher.Invoke(()=>
            {
                if (ownerWindow is not null)
                {
                    if (ownerWindow is not Window owner) return MsgBoxResult.None;  // Should never happend

                    // The casts keep numbers, not names, so each MsgBox enum member must share its
                    // numeric value with the matching WPF member.
                    result = (MsgBoxResult)MessageBox.Show(owner
                                                            , message
                                                            , title
                                                            , (MessageBoxButton)button
                                                            , (MessageBoxImage)image);
                        return result;
                }

                result = (MsgBoxResult)MessageBox.Show(message
                                                            , title
                                                            , (MessageBoxButton)button
                                                            , (MessageBoxImage)image);
                return result;
                });

            return result;
        }
    }
}
