using Galteza.Data.Tables;
using WelraBex.Common;

namespace WelraBex.Modules.Customers;

public partial class PaymentPostViewModel
{
    /// <summary>
    /// The user may open Document Management for customers when their menu rights include the
    /// customers' documents entry.
    /// </summary>
    public bool CanOpenDocManagement => SecurityRepository.GetUserSecurityRightsForMenuItem(out _, out _, MenuId.CustomersDocuments);
}
