/*
 * Drives the home banner that prompts the user, choosing which prompt to show from the account
 * state. New state is applied only when its counter is higher than the one already held, and it is
 * passed on to the nested upgrade offer view model either way. Banner and its Show and Display
 * flags all derive from one private value, whose setter raises every dependent notification. A
 * separate review sequence tracks the user's answer to the review question. Cancelling, the two
 * review links and Upgrade Now each dismiss the prompt through the account interface, with flags
 * that reflect the banner and the answer.
 */
using System;
using System.Net;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Account;
using CyviVex.Common;
using CyviVex.Controls;
using CyviVex.ECAPI;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using ECAPIAppBanner = CyviVex.ECAPI.Enums.ECAPIAppBanner;

namespace Breeze2.ViewModels.Home
{
  /// <summary>
  /// A banner that is displayed to prompt the user with new messages.
  /// </summary>
  public class HomeBannerViewModel : EcapiViewModel<AccountStateSection>
  {
    private readonly IEcapiAccountInterface _ecapiAccountInterface;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ExternalReviewSequence _reviewBannerSequence;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _username;
    [field: System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private ECAPIAppBanner _privateBanner;

    public HomeBannerViewModel(IEcapiClient client) : base(client)
    {
      _ecapiAccountInterface = new EcapiAccountInterface(client);
      UpgradeOfferViewModel = new UpgradeOfferViewModel(client);
    }

    protected override async Task ConsumeStateImpl(AccountStateSection account)
    {
      // Stale or repeated state is skipped. With Counter at 3, an incoming counter of 3 changes
      // nothing, while 4 updates the banner, username and counter.
      if (account.Counter > Counter)
      {
        PrivateBanner = account.AppPrompt;
        Username = account.Username;
        Counter = account.Counter;
      }

      await UpgradeOfferViewModel.ConsumeState(account);
    }

    public UpgradeOfferViewModel UpgradeOfferViewModel { get; }
    public bool ShowUpgradeBanner => Banner == ECAPIAppBanner.Upgrade;

    public bool DisplayBanner => Banner != ECAPIAppBanner.None;

    public bool ShowMobileAdvert => Banner == ECAPIAppBanner.MobileAdvertisement;
    /// <summary>
    /// Passes the URL-encoded username to the localised link lookup. The Username setter notifies
    /// this property when the name changes.
    /// </summary>
    public Uri MobileAdvertLink => new Uri(L10niseDirectly("home_getMobileApp_link", UrlEncodeUsername));

    public bool ShowInternalFeedbackForm => Banner == ECAPIAppBanner.InternalFeedbackForm;
    public Uri UserFeedbackLink => new Uri(L10niseDirectly("sendCyviVexFeedback_URL", "Windows", UrlEncodeUsername));

    public ExternalReviewSequence ExternalReviewSequence
    {
      get => _reviewBannerSequence;
      private set
      {
        if (_reviewBannerSequence == value) return;
        _reviewBannerSequence = value;
        Changed(nameof(DisplayReviewQuestionBanner));
        Changed(nameof(DisplayYesBanner));
        Changed(nameof(DisplayNoBanner));
        Changed();
      }
    }

    /// <summary>
    /// The question shows only while the review banner is active and unanswered. Once the user
    /// answers, the yes or no banner takes over whatever Banner holds.
    /// </summary>
    public bool DisplayReviewQuestionBanner => Banner == ECAPIAppBanner.ExternalReview && ExternalReviewSequence == ExternalReviewSequence.None;
    public bool DisplayYesBanner => ExternalReviewSequence == ExternalReviewSequence.AnsweredYes;
    public bool DisplayNoBanner => ExternalReviewSequence == ExternalReviewSequence.AnsweredNo;

    private string Username
    {
      get => _username;
      set
      {
        if (string.Equals(_username, value, StringComparison.Ordinal)) return;
        _username = value;
        Changed(nameof(UrlEncodeUsername));
        Changed(nameof(MobileAdvertLink));
        Changed(nameof(UserFeedbackLink));
        Changed();
      }
    }

    /// <summary>
    /// WebUtility.UrlEncode turns spaces into plus signs and escapes reserved characters, so "jo
    /// smith" becomes "jo+smith".
    /// </summary>
    private string UrlEncodeUsername => WebUtility.UrlEncode(Username);

    /// <summary>
    /// Banner and every flag computed from it are notified here. The yes and no banners do not read
    /// Banner; the ExternalReviewSequence setter notifies them.
    /// </summary>
    private ECAPIAppBanner PrivateBanner
    {
      get => _privateBanner;
      set
      {
        if (_privateBanner == value) return;
        _privateBanner = value;
        Changed(nameof(Banner));
        Changed(nameof(ShowUpgradeBanner));
        Changed(nameof(DisplayBanner));
        Changed(nameof(ShowMobileAdvert));
        Changed(nameof(ShowInternalFeedbackForm));
        Changed(nameof(DisplayReviewQuestionBanner));
        Changed();
      }
    }
    public ECAPIAppBanner Banner => PrivateBanner;

    /// <summary>
    /// Banner holds one value, so at most one branch runs. The mobile advert is dismissed with the
    /// default flags, feedback and upgrade banners are dismissed with the extra true flag, and any
    /// other banner sends nothing.
    /// </summary>
    public async Task BannerLinkAnalytics()
    {
      if (ShowMobileAdvert)
      {
        await _ecapiAccountInterface.DismissBannerPrompt(Banner);
      }

      if (ShowInternalFeedbackForm || ShowUpgradeBanner)
      {
        await _ecapiAccountInterface.DismissBannerPrompt(Banner, true);
      }
    }

    public ICommand CancelBannerCommand => new AsyncCommand(async _ =>
    {
      // The answer decides the third flag: AnsweredNo sends false, AnsweredYes sends true, and an
      // unanswered prompt uses the defaults. The sequence is reset afterwards, so the question
      // state clears.
      switch (ExternalReviewSequence)
      {
        case ExternalReviewSequence.AnsweredNo:
          await _ecapiAccountInterface.DismissBannerPrompt(Banner, false, false);
          break;
        case ExternalReviewSequence.AnsweredYes:
          await _ecapiAccountInterface.DismissBannerPrompt(Banner, false, true);
          break;
        default:
          await _ecapiAccountInterface.DismissBannerPrompt(Banner);
          break;
      }
      ExternalReviewSequence = ExternalReviewSequence.None;
    });

    public ICommand G2Command => new AsyncCommand(async _ => {
      var url = L10niseDirectly("appReviewBanner_URL_g2_desktop");
      await ProcessSpawner.OpenLink("G2 Review", url, true, false);
      await _ecapiAccountInterface.DismissBannerPrompt(Banner, true, true);
      ExternalReviewSequence = ExternalReviewSequence.None;
    });

    public ICommand SendFeedbackCommand => new AsyncCommand(async _ => {
      var url = L10niseDirectly("sendCyviVexFeedbackFromReview_URL", "Windows", WebUtility.UrlEncode(Username));
      await ProcessSpawner.OpenLink("Review Feedback", url, true, false);
      await _ecapiAccountInterface.DismissBannerPrompt(Banner, true, false);
      ExternalReviewSequence = ExternalReviewSequence.None;
    });

    public ICommand ReviewSequenceCommand => new AsyncCommand(async param =>
    {
      // The parameter must be a boxed ExternalReviewSequence, or the cast throws. The sequence is
      // set before the call, so the yes or no banner appears without waiting for the report.
      ExternalReviewSequence = (ExternalReviewSequence)param;
      await _ecapiAccountInterface.ReviewPromptEnjoying(ExternalReviewSequence == ExternalReviewSequence.AnsweredYes);
    });

    public ICommand UpgradeNowCommand => new AsyncCommand(async param =>
    {
      // Both tasks start here, with BannerLinkAnalytics first because arguments are evaluated left
      // to right. The command completes once both have finished.
      await Task.WhenAll(
        BannerLinkAnalytics(), // must be called before UpgradeNow is executed
        (UpgradeOfferViewModel.UpgradeNowCommand as AsyncCommand)?.ExecuteAsync(null));
    });

    public ICommand LearnMoreCommand => new AsyncCommand(async param =>
    {
      await (UpgradeOfferViewModel.LearnMoreCommand as AsyncCommand)?.ExecuteAsync(null);
    });
  }
}
