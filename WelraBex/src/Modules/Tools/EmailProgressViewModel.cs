/*
 * Runs a cancellable batch over service calls that are handed in when the window loads. For each
 * call it renders a PDF from the call's view row and builds an HTML email body with inline images
 * and the PDF attached. OnLoadedAsync takes the collection, drops calls with no worker email,
 * completed calls and unassigned calls, and counts each reason. SendEmails checks for a user
 * profile, then runs DoEmailSend with a progress callback that feeds the bound progress fields. It
 * then reports the outcome and closes the window.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Reflection;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Galteza.Data.Tables;
using MimeKit.Utils;
using WelraBex.Common;
using WelraBex.Modules.ServiceCalls;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CogUiFramework.CogUiBase.WpfMessageBox;

namespace WelraBex.Modules.Tools;

#pragma warning disable 612, 618
public partial class EmailProgressViewModel : GaltezaBaseViewModel
{
    /// <summary>
    /// Set by OnLoadedAsync from the count before filtering, so it stays true even if filtering
    /// empties the list. Unless it is true, DoEmailSend only loads the logo.
    /// </summary>
    private bool _emailingservicecalls;
    private object? _windowOwner;

    [ObservableProperty]
    private WahooORM.SynchronizedObservableCollection<EmailProfiles>? _emailServerProfilesList;

    [ObservableProperty]
    private WahooORM.SynchronizedObservableCollection<EmailProfiles>? _emailUserProfilesList;

    [ObservableProperty]
    private ObservableCollection<ServiceCall>? _serviceCallsToEmailList;

    [ObservableProperty]
    private EmailProfiles? _selectedEmailUserProfile;

    [ObservableProperty]
    private double _emailSendingProgress;

    [ObservableProperty]
    private int _numberOfEmailsSent;

    [ObservableProperty]
    private int _totalEmailsRequested;

    [ObservableProperty]
    private int _numberOfEmailsWithNoWorkerEmailAddress;

    [ObservableProperty]
    private int _numberOfItemsCompleted ;

    [ObservableProperty]
    private int _numberOfItemsNotAssignedToWorker;

    /// <summary>
    /// Null until a list is loaded. After filtering it counts the calls actually processed, while
    /// TotalEmailsRequested keeps the count before filtering.
    /// </summary>
    public int? TotalEmailsToSend => this.ServiceCallsToEmailList?.Count;

    private readonly ILogger<EmailProgressViewModel> _logger;

    public EmailProgressViewModel( ILogger<EmailProgressViewModel> logger) : this()
    {
        _logger = logger;
    }

    public EmailProgressViewModel() { }

    /// <summary>
    /// On Yes it runs the cancel command that the toolkit generates for SendEmails, which cancels
    /// the token that SendEmails is running with. No leaves the job running.
    /// </summary>
    [RelayCommand]
    public void CancelSendEmails()
    {
        MessageBoxResult result = WpfMessageBox.Show(WpfWindow,
            "Are you sure you want to stop exporting pay stubs for the selected payroll now?" +
            "", "Pay Stub Exporter", MessageBoxButton.YesNo,
            MessageBoxImage.Warning);
        if (result == MessageBoxResult.Yes)
        {
            this.SendEmailsCancelCommand.Execute(null);
        }
    }

    [RelayCommand(IncludeCancelCommand = true)]
    public async Task SendEmails(CancellationToken token)
    {
        try
        {
            if (SelectedEmailUserProfile == null)
            {
                WpfMessageBox.Show(WpfWindow,
                    "There was no email profile selected. Please select an email profile and try sending the emails again.", "No email profile selected",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
                return;
            }
            // The Progress instance is created here on the UI thread, so ReportProgress callbacks
            // are posted back to that thread and can update bound properties.
            await DoEmailSend(token, new Progress<Tuple<double, int>>(ReportProgress));
            // DoEmailSend breaks out of its loop on cancellation instead of throwing, so a
            // cancelled job ends up in the else branch rather than in the catch.
            if (!token.IsCancellationRequested)
            {
                // Resets the bar and the sent count to zero after a full run. The cancel branch
                // leaves them in place so the message can show how many were sent.
                this.ReportProgress(new Tuple<double, int>(0,0));
                WpfMessageBox.Show(WpfWindow,
                    "The email job finished successfully.", "Job completed",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
                
            }
            else
            {
                WpfMessageBox.Show(WpfWindow,
                    @$"The email job has been canceled.{Environment.NewLine}{NumberOfEmailsSent} emails were sent before the job was canceled.", "Email job canceled",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }

            // Reached after either the success message or the cancel message. After an exception
            // the window stays open so the user can retry.
            WpfWindow.Close();
        }
        catch (Exception ex)
        {
            _logger?.LogError(ex, "There was an issue with the email job.");
            WpfMessageBox.Show(WpfWindow,
                "There was an issue with the email job. Please try again.", "Error Running Job",
                MessageBoxButton.OK,
                MessageBoxImage.Error,MessageBoxResult.None, 
                MessageBoxOptions.None,0,ex);
        }
    }
    public void Initialize( object windowOwner)
    {
        _windowOwner = windowOwner;
    }

    /// <summary>
    /// Item1 is the cumulative percentage from 0 to 100 and Item2 is the number of calls processed
    /// so far.
    /// </summary>
    public void ReportProgress(Tuple<double, int> progValue)
    {
        this.EmailSendingProgress = progValue.Item1;
        this.NumberOfEmailsSent = progValue.Item2;
    }

    /// <summary>
    /// Copies a WPF resource stream into a byte array. It supplies the packaged logo, which
    /// DoEmailSend may then replace.
    /// </summary>
    public static byte[]? Open(Uri resourceUri)
    {
        var resource = System.Windows.Application.GetResourceStream(resourceUri);
        using (var memoryStream = new MemoryStream())
        {
            resource.Stream.CopyTo(memoryStream);
            var result = memoryStream.ToArray();
            memoryStream.Close();
            return result;
        }
    }
    /// <summary>
    /// Loads the logo once per run: the packaged image first, replaced by the database graphic with
    /// category 2000 when one exists. Each call then gets its view row, a PDF and an email body,
    /// and progress is reported after every call.
    /// </summary>
    private async Task DoEmailSend(CancellationToken canceltoken, IProgress<Tuple<double, int>> progress)
    {
        var stpimage = Open(new Uri($"/ServiceTrackerPro;component/Assets/stp.png",
            UriKind.Relative));
        var result = await this.WahooConnection!.ExecuteScalerAsync("select " +
                            "ImageData from Graphics where ImageCategory=2000");
        if (result != null)
        {
            // The as cast gives null if the scalar is not a byte array. A null image makes
            // SendServiceCallEmailAsync return early for every call.
            stpimage = result as byte[];
        }

        if (_emailingservicecalls)
        {
            // Each call adds 100 divided by the count; for example, 4 calls step 25 each and end
            // at 100. The division is double, so an empty list gives infinity, but the loop then
            // reports nothing.
            var progstepcalls = (this.ServiceCallsToEmailList != null) ? 100.0 / this.ServiceCallsToEmailList.Count : 0;
            var totalprog = 0.0;
            var numberOfEmailsSent = 0;
            if (this.ServiceCallsToEmailList != null)
            {
                foreach (var srvcall in this.ServiceCallsToEmailList)
                {
                    if (canceltoken.IsCancellationRequested)
                    {
                        break;
                    }

                    using var srvcallview = new WahooORM.WahooTable<ServiceCallsView>();
                    this.WahooTableConfiguration<ServiceCallsView>(srvcallview);
                    await srvcallview.PrepareWahooQueryAndReadResults("select * from " +
                                                                      "servicecallsview where ServiceCallId=" +
                                                                      srvcall.ServiceCallId);
                    // Null when the view has no row for the id. In that case no PDF or email body
                    // is produced, yet the call still counts toward progress and the sent count.
                    var srvcallviewitem = srvcallview.Rows.FirstOrDefault();
                    // SendServiceCallEmailAsync rebuilds this same path from the folder and the id
                    // to attach the PDF, so the two paths must stay in step.
                    var fileName = Path.Combine(Galteza.Data.Common.GaltezaLocalFilePaths.CommonAppDataPath, $"{srvcall.ServiceCallId}.pdf");
                    if (srvcallviewitem != null)
                    {
                        await ServiceCallPdf.ServiceCallCreatePdfFile(fileName, srvcallviewitem, true, this.WahooConnection);

                        if (srvcall.WorkerEmailAddress != null&& SelectedEmailUserProfile!=null)
                        {
                            await SendServiceCallEmailAsync(srvcall.WorkerEmailAddress,
                                SelectedEmailUserProfile, srvcallviewitem, stpimage, Galteza.Data.Common.GaltezaLocalFilePaths.CommonAppDataPath);
                        }
                    }

                    totalprog += progstepcalls;
                    numberOfEmailsSent++;
                    progress.Report(new Tuple<double, int>(totalprog, numberOfEmailsSent));
                }
            }
        }
    }

    /// <summary>
    /// Builds a MIME body from an HTML template. Three images become linked resources with fresh
    /// content IDs, the template's cid placeholders and text tokens are replaced, and the call's
    /// PDF is attached.
    /// </summary>
    private static async Task SendServiceCallEmailAsync(string? recipientEmail, EmailProfiles selectedUserProfile,
         ServiceCallsView serviceCall, byte[]? imageToDisplay, string filePathForPdfAttachment)
    {
        var emailBody = new MimeKit.BodyBuilder();
        if (imageToDisplay == null)
        {
            return;
        }

        // The template path is relative to the current working directory, while the images below
        // are resolved next to the executing assembly.
        var htmlstring = await File.ReadAllTextAsync( "scemailtemplate.html");

        var assemblyLocation = Assembly.GetExecutingAssembly().Location;
        var filename = Path.Combine(filePathForPdfAttachment, $"{serviceCall.ServiceCallId}.pdf");

        var rounderdwnpath = Path.Combine(Path.GetDirectoryName(assemblyLocation) ?? string.Empty,
            "rounder-dwn.png");
        var rounderuppath= Path.Combine(Path.GetDirectoryName(assemblyLocation) ?? string.Empty,
            "rounder-up.png");
        // Only the name of this path is used, to name the linked resource; the logo bytes come
        // from imageToDisplay.
        var stppath = Path.Combine(Path.GetDirectoryName(assemblyLocation) ?? string.Empty,
            "stp.png");

        // then read all the bytes from the image file
        var rounderDownBytes = await File.ReadAllBytesAsync(rounderdwnpath);
        var rounderUpBytes = await File.ReadAllBytesAsync(rounderuppath);
        
        // now create the MIME part for the image
        var rounderdwn = emailBody.LinkedResources.Add(rounderdwnpath, rounderDownBytes);
        var rounderup = emailBody.LinkedResources.Add(rounderuppath, rounderUpBytes);
        var stplogo =   emailBody.LinkedResources.Add(stppath, imageToDisplay);

        stplogo.ContentId = MimeUtils.GenerateMessageId();
        rounderup.ContentId = MimeUtils.GenerateMessageId();
        rounderdwn.ContentId = MimeUtils.GenerateMessageId();
        
        // Placeholder {0} maps to the logo, {1} to the up image and {2} to the down image.
        var bodyHtml = htmlstring.Replace("cid:{1}", $"cid:{rounderup.ContentId}");
        bodyHtml = bodyHtml.Replace("cid:{2}", $"cid:{rounderdwn.ContentId}");
        bodyHtml = bodyHtml.Replace("cid:{0}", $"cid:{stplogo.ContentId}");

        // When a field is null, string.Replace removes its token instead of throwing.
        bodyHtml = bodyHtml.Replace("!scnbr", serviceCall.ServiceCallId.ToString());
        bodyHtml = bodyHtml.Replace("!desc", serviceCall.Description);
        bodyHtml = bodyHtml.Replace("!phnbr", serviceCall.ServicePhoneNumber);
        bodyHtml = bodyHtml.Replace("!cn", serviceCall.ContactName);
        bodyHtml = bodyHtml.Replace("!addr", Utils.MakeAddressBlock(serviceCall.ServiceAddressLine1, serviceCall.ServiceAddressLine2, serviceCall.ServiceCity, serviceCall.ServiceState, serviceCall.ServiceZipCode));

        emailBody.HtmlBody = bodyHtml;

        await emailBody.Attachments.AddAsync(filename);
    }

    /// <summary>
    /// Expects an ObservableCollection of ServiceCall; anything else leaves the list unchanged. An
    /// empty or missing list shows a message and closes the window.
    /// </summary>
    public override async Task OnLoadedAsync(Object? passed)
    {
        await base.OnLoadedAsync(passed);
        if (passed is ObservableCollection<ServiceCall> srvcalls)
        {
            // Keeps the same collection instance, so the removals below also change the caller's
            // collection.
            _emailingservicecalls = srvcalls.Count != 0;
            this.TotalEmailsRequested = srvcalls.Count;
            this.ServiceCallsToEmailList = srvcalls;
        }

        if (this.ServiceCallsToEmailList is not { Count: > 0 })
        {
            WpfMessageBox.Show(WpfWindow,
                "There were no service orders or service calls to email.", "Nothing to email",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
            IsLoadedCompleted = true;
            WpfWindow.Close();
            return;
        }

        // Each call is counted under the first rule it fails, checked in this order: no worker
        // email, status 1, no assigned worker. For example, a completed call with no email counts
        // only as missing an email.
        if (_emailingservicecalls)
        {
            var toRemove = new List<ServiceCall>();
            foreach (var srvcall in this.ServiceCallsToEmailList)
            {
                if (string.IsNullOrEmpty(srvcall.WorkerEmailAddress))
                {
                    this.NumberOfEmailsWithNoWorkerEmailAddress++;
                    toRemove.Add(srvcall);
                    continue;
                }

                if (srvcall.Status == 1)
                {
                    this.NumberOfItemsCompleted++;
                    toRemove.Add(srvcall);
                    continue;
                }

                if (srvcall.AssignedToWorkerId == null)
                {
                    this.NumberOfItemsNotAssignedToWorker++;
                    toRemove.Add(srvcall);
                }
            }

            // Removal happens after the scan because removing items inside the foreach would
            // invalidate the enumerator. Grouping by id keeps one entry per id.
            foreach (var srvcall in toRemove.GroupBy(x => x.ServiceCallId).Select(y=>y.FirstOrDefault()))
            {
                if (srvcall != null)
                {
                    this.ServiceCallsToEmailList.Remove(srvcall);
                }
            }
            toRemove.Clear();
        }

        //force event notification since it doesn't update unless requested by user
        OnPropertyChanged(nameof(TotalEmailsToSend));
        IsLoadedCompleted = true;
    }
}
