/*
 * Defines two WahooORM records with change notification. ServiceCall holds one call's assignment,
 * category ids, contact, status and completion fields, and ServiceCallCategories holds a category
 * name and an in-use flag. Most fields use CommunityToolkit source-generated observable
 * properties. ContactPhone is written by hand so that it can rewrite incoming values before
 * storing them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Galteza.Data.Enums;
using System.ComponentModel.DataAnnotations;
using WahooORM;
namespace Galteza.Data.Tables;

public partial class ServiceCall : WahooRecord
{

	[PrimaryKey]
	[AutoGen]
	[Display(Name = "Service Call #")]
	public int ServiceCallId { get; set; }

	[ObservableProperty]
	private int? _assignedToWorkerId;
	[ObservableProperty]
	private int? _catagory1Id;
	[ObservableProperty]
	private int? _catagory2Id;
	[ObservableProperty]
	private int? _catagory3Id;
	[ObservableProperty]
	private string? _accountNumber;
	[ObservableProperty]
	private int? _status;
	[ObservableProperty]
	private DateTime? _createDate;
	[ObservableProperty]
	private int? _createBy;
	[ObservableProperty]
	private int? _source;
	[ObservableProperty]
	private bool? _replyRequested;

	private string? _contactPhone;

	[Display(Name = "Phone Number")]
	public string? ContactPhone
	{
		get => _contactPhone;
		set
		{
			// A value of exactly ten underscores is stored as an empty string. Null, empty and all
			// other values pass through unchanged.
			if (!string.IsNullOrEmpty(value) && value.Equals("__________", StringComparison.OrdinalIgnoreCase))
			{
				value = string.Empty;
			}
			SetProperty(ref _contactPhone, value);

		}
	}

	[ObservableProperty]
	private string? _contactEmail;
	[ObservableProperty]
	private string? _description;
	[ObservableProperty]
	private int? _priority;
	[ObservableProperty]
	private string? _notes;
	[ObservableProperty]
	private bool? _problemResolved;
	[ObservableProperty]
	private int? _completedBy;
	[ObservableProperty]
	private DateTime? _completedDate;
	[ObservableProperty]
	private string? _contactName;
	[ObservableProperty]
	[property: Display(AutoGenerateField = false)]
	VisualStateEnum _currentState;

	[ObservableProperty]
	[property: Display(AutoGenerateField = false)]
	string? _workerEmailAddress;
	
}

public partial class ServiceCallCategories : WahooRecord
{
	/// <summary>
	/// The key is hidden from generated displays, so only the category name shows by default.
	/// </summary>
	[PrimaryKey]
	[AutoGen]
	[Display(AutoGenerateField = false)]
	public int ServiceCallCategoryId { get; set; }

	[ObservableProperty]
	[property: Display(Name = "Name")]
	string? _serviceCallCategoryName;

	[ObservableProperty]
	[property: Display(AutoGenerateField = false)]
	bool _categoryInUse;

}
