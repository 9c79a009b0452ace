/*
 * Eight item statuses numbered 0 to 7, each with Description text; Requested, at 0, is the default
 * value.
 */
using Galteza.Data.Converters;
using System.ComponentModel;

namespace Galteza.Data.Enums
{
    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum RpoItemStatusEnum
    {
        [Description("Requested")]
        Requested = 0,
        [Description("Ordered")]
        Ordered = 1,
        /// <summary>
        /// From here the Description text is shorter than the member name, so code that matches on
        /// that text needs the short form.
        /// </summary>
        [Description("On Pending PO")]
        OnPendingPurchaseOrder = 2,
        [Description("On Approved PO")]
        OnApprovedPurchaseOrder = 3,
        [Description("Received")]
        Received = 4,
        [Description("Completed")]
        Completed = 5,
        [Description("Closed")]
        Closed = 6,
        [Description("Rejected")]
        Rejected = 7
    }
}
