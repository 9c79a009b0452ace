using System.Threading;
using System.Threading.Tasks;

namespace DravelorReportViewer.Helpers
{
    /// <summary>
    /// The IBaseViewModel/IViewSupport members not written in BindableBase.cs. Like the defaults
    /// there, they complete at once and do nothing; derived view models replace the ones they need.
    /// </summary>
    public abstract partial class BindableBase
    {
        public virtual Task InitializeViewModel(object passed)
        {
            return Task.FromResult<bool>(true);
        }

        public virtual Task ModifyCommandAsync()
        {
            return Task.FromResult<bool>(true);
        }

        public virtual Task<bool> SaveChangesAsync(bool showSuccessMessage, object param, CancellationToken token)
        {
            return Task.FromResult(true);
        }

        public virtual Task UndoChangesAsync(object param, CancellationToken token)
        {
            return Task.FromResult<bool>(true);
        }

        /// <summary>
        /// Runs for ButtonPressCommand with the button's command parameter.
        /// </summary>
        public virtual Task ButtonPressed(object param, CancellationToken token)
        {
            return Task.FromResult<bool>(true);
        }
    }
}
