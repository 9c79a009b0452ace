/*
 * Holds one email sending profile, and its observable fields raise change notifications for the
 * computed flags that depend on them. Credentials live in the AuthData bytes: AuthDataString reads
 * and writes them as UTF-16 text, and DidAuthenticate reports whether any bytes are present. For
 * the SMTP provider, choosing it on a new record creates empty SMTP options. FillAuthData later
 * serializes those options as XML into AuthData, so it must run after the options are edited for
 * the changes to reach AuthData.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using BlackBoxEmail;
using BlackBoxEmail.Providers;
using Galteza.Data.Common;
using WahooORM;

namespace Galteza.Data.Tables;

public partial class EmailProfiles : WahooRecord
{
	[PrimaryKey]
	[AutoGen]
	public int EmailProfileId { get; set; }

	/// <summary>
	/// Changing the provider also notifies HasSelectedProvider, which is true only above zero, so 0
	/// or a negative value counts as no provider.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(HasSelectedProvider))]
	private int _emailProvider;

	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(AuthDataString), nameof(DidAuthenticate))]
	private byte[]? _authData;

	[WahooIgnore]
	public bool OwnerIsCurrentUser => this.UserId == StaticData.GaltezaUserId;

	[WahooIgnore]
	public bool HasSelectedProvider => this.EmailProvider > 0;

	[WahooIgnore]
	public bool DidAuthenticate => this.AuthData is not null && this.AuthData.Length > 0;

	[WahooIgnore]
	public string? AuthDataString
	{
		get
		{
			return this.AuthData is null ? null : Encoding.Unicode.GetString(this.AuthData);
		}

		set
		{
			// Setting null clears AuthData, while an empty string gives a zero-length array, for
			// which DidAuthenticate is still false.
			this.AuthData = value is null ? null : Encoding.Unicode.GetBytes(value);
		}
	}

	[ObservableProperty]
	private string _fromAddress = string.Empty;
	[ObservableProperty]
	private string _fromDisplayName;
	[ObservableProperty]
	private string? _ccAddress;
	/// <summary>
	/// Changing UserId re-notifies OwnerIsCurrentUser, which compares against
	/// StaticData.GaltezaUserId each time it is read.
	/// </summary>
	[ObservableProperty]
	[NotifyPropertyChangedFor(nameof(OwnerIsCurrentUser))]
	private int _userId;
	[ObservableProperty]
	private bool _shared;
	[ObservableProperty]
	[property: WahooIgnore]
	private bool _isValid = true;
	[ObservableProperty]
	[property: WahooIgnore]
	private bool _isAuthenticating;
	[ObservableProperty]
	[property: WahooIgnore]
	private bool _isTesting;
	[ObservableProperty]
	[property: WahooIgnore]
	private BBSmtpOptions? _smtpOptions;

	public void FillAuthData()
	{
		// Only the SMTP provider with options set gets its auth data from the SMTP settings; any other
		// provider, or no options, leaves AuthData as it is.
		if (this.EmailProvider == (int)EmailServiceProvider.Smtp && this.SmtpOptions is not null)
		{
			using (MemoryStream ms = new())
			{
				XmlSerializer xml = new(typeof(BBSmtpOptions));
				xml.Serialize(ms, this.SmtpOptions);
				// ToArray copies the whole stream regardless of its position, replacing any
				// earlier auth data.
				this.AuthData = ms.ToArray();
			}
		}
	}

	partial void OnEmailProviderChanged(int value)
	{
		// Options are created only for a record where IsNewRecord() is true and only when none
		// exist, so existing SMTP settings are not replaced by an empty set.
		if (this.IsNewRecord() && value == (int)EmailServiceProvider.Smtp && this.SmtpOptions is null)
		{
			this.SmtpOptions = new();
		}
	}
}
