/*
 * Connects the sign-in web screens to the WPF control passed to the constructor. The public
 * methods take loosely typed arguments, read settings and counters from Helper, OIIREALMMGMT,
 * FEATURESBRIDGE and ProxyToQB, and record their results as fields and calls on that one control.
 * ContinueForm is the main path: it branches on an "Admin" or "SomeOne" choice, updates sign-up
 * and email state, writes tracking facts, and then opens the next screen, shows a message box, or
 * reports a status through the control's callBack. The email-reminder methods and their status
 * getters share fields such as emailStatusUICode and adminReminderEmailId on the control, so a
 * getter reports what the last send stored. Work that touches windows or views goes through the
 * control's Dispatcher.Invoke, because WPF elements can only be used on the thread that owns them.
 */
using CefSharp;
using CefSharp.Wpf;
using ManagedCommon.Model;
using ManagedConfigEngine;
using Newtonsoft.Json;
using RealmMgmtManaged.UserManagement;
using SetUp.Utils;
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using ManagedCommon.Utils;
namespace RealmMgmtManaged.window
{
    /// <summary>
    /// ComVisible exposes the public members through COM, and the FullTrust demand requires callers
    /// to hold full trust under code access security. Each public method is a separate entry point.
    /// Many of them catch and log their own exceptions, so the caller gets a default value or
    /// nothing at all rather than an error.
    /// </summary>
    [ComVisible(true), PermissionSetAttribute(SecurityAction.Demand, Name = "FullTrust")]
    public class ServerScripts
    {
        /// <summary>
        /// This is the one control every method reads and drives. It is set once in the constructor
        /// and never replaced, so all state this class changes lives on that control or in static
        /// helper members.
        /// </summary>
        private PREROA_ROAUC preroa_roauc;

        /// <summary>
        /// No null check is made here. A null control only fails at the first method that
        /// dereferences it.
        /// </summary>
        public ServerScripts(PREROA_ROAUC preroa_roauc)
        {
            this.preroa_roauc = preroa_roauc;
        }

        /// <summary>
        /// Closes the window on the control's UI thread. Unlike CancelForm, it sets no flag and
        /// reports no status through callBack. The null-conditional skips the close when no window
        /// handle has been set.
        /// </summary>
        public void formClose()
        {
            ManagedCommon.Utils.Tracing.TraceMessage.Info("PREROAROAWindow::User Clicked Continue/Close in Quickbooks PreROAWindow");
            preroa_roauc.Dispatcher.Invoke((Action)delegate ()
            {
                preroa_roauc.windowHandleForUC?.Close();
            });
        }
        /// <summary>
        /// Cancels the flow in three steps on the UI thread: mark the close as manual, close the
        /// window, then report CANCEL through callBack. If logging or dispatching throws, the
        /// window is closed through CloseWindowWithOrWithoutWarning with the CRASH status instead.
        /// </summary>
        public void CancelForm()
        {
            try
            {
                LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + "User has selected the cancel");

                preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                {
                    // The flag is set before Close, so code that runs during the close already
                    // sees a manual close.
                    preroa_roauc.bUserClosedManually = true;
                    preroa_roauc.windowHandleForUC?.Close();
                    // The CANCEL status is reported only after the window has been closed.
                    preroa_roauc.callBack(RoaStatus.CANCEL);
                });
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception is encountered in the CancelForm in preroaroawindow" + e.Message);
                // Any failure above ends the window with the CRASH status instead of CANCEL, and
                // passes true as the warning argument.
                preroa_roauc.CloseWindowWithOrWithoutWarning(true, RoaStatus.CRASH);
            }
            
        }

        /// <summary>
        /// Handles the role choice. obj must be "Admin" or "SomeOne" (exact, case-sensitive); any
        /// other text only logs and computes the skip-day value. A null EMail becomes an empty
        /// string, and a null IsIUSAvailable counts as "true". Every exception, including the one
        /// obj.ToString() throws when obj is null, lands in the catch. The catch closes the window
        /// with the NONE status.
        /// </summary>
        public void ContinueForm(Object obj, Object EMail, object IsIUSAvailable = null)
        {
            try
            {
                LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + "User is taking action on the preroa.");

                //Update NoOfDaysUserSkipped for Tracking from JS
                var value = obj.ToString();
                var receivedEmail = "";
                if (EMail != null)
                {
                    receivedEmail = EMail.ToString();
                }
                // Works out the remaining-skip-days fact. When the stored day count equals the
                // showRemindMeWindow flag value, it is used as it stands. When it is at or above
                // NothingIsLeft, the fact is the configured total minus the count: with a total of
                // 30 and a stored count of 12 that is at or above NothingIsLeft, the fact is 18.
                // Otherwise the fact is 0. The equality test runs first, so it wins if both
                // conditions hold.
                int NoOfDaysUserSkipped = 0;
                if (Helper.noOfDaysUserHasSkipped == (int)PREROA_ROAUC.FLAGSTOSHOWREMINDMEWINDOW.showRemindMeWindow)
                {
                    NoOfDaysUserSkipped = Helper.noOfDaysUserHasSkipped;
                }
                else if (Helper.noOfDaysUserHasSkipped >= (int)PREROA_ROAUC.FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft)
                {
                    NoOfDaysUserSkipped = OIIREALMMGMT.GetTotalSkipDays(false) - Helper.noOfDaysUserHasSkipped;
                }
                else
                {
                    NoOfDaysUserSkipped = 0;
                }


                if (value == "Admin")
                {
                    // A missing availability argument counts as "true". Only an exact, lowercase
                    // "false" can enter the sign-up branch below.
                    string res = "true";
                    if (IsIUSAvailable != null)
                    {
                        res = IsIUSAvailable.ToString();
                    }
                    // Sign-up mode is turned on only when no account is reported and the sign-up
                    // fork is enabled. On the V3 path the V2 login object is switched only if it
                    // is not already in sign-up mode, and a reload is requested only when it
                    // actually changes. The older path always sets sign-up mode and always
                    // requests a reload.
                    if (res == "false" && Helper.IsSignUpForkEnabled())
                    {
                        if (Helper.isPreRoaV3Enabled)
                        {
                            if (!preroa_roauc.IPPLoginUserConV2.IsSignUpflow)
                            {
                                preroa_roauc.IPPLoginUserConV2.SetSignUpworkflow(true);
                                preroa_roauc.isReloadApplicable = true;
                            }
                            else
                            {
                                preroa_roauc.isReloadApplicable = false;
                            }
                        }
                        else
                        {
                            preroa_roauc.IPPLoginUserCon.SetSignUpworkflow(true);
                            preroa_roauc.isReloadApplicable = true;
                        }
                        // This static flag is what GetIsSignupEnabled later returns to the page.
                        Helper.isIUSSignUpEnabled = true;


                    }
                    else
                    {
                        // Turns sign-up mode off. On the V3 path a reload is requested only when
                        // the mode was on. The older path clears the mode but leaves
                        // isReloadApplicable as it was.
                        if (Helper.isPreRoaV3Enabled)
                        {
                            if (preroa_roauc.IPPLoginUserConV2.IsSignUpflow)
                            {
                                preroa_roauc.IPPLoginUserConV2.SetSignUpworkflow(false);
                                preroa_roauc.isReloadApplicable = true;
                            }
                            else
                            {
                                preroa_roauc.isReloadApplicable = false;
                            }
                        }
                        else
                        {
                            preroa_roauc.IPPLoginUserCon.SetSignUpworkflow(false);
                        }
                        Helper.isIUSSignUpEnabled = false;
                    }
                    // With no email entered, the flow does not advance. A warning is shown only
                    // when a window handle exists and ShowMessageforNonAdmin is set; otherwise the
                    // event is only logged. No tracking facts are written on this path.
                    if (string.IsNullOrEmpty(receivedEmail))
                    {
                        if (preroa_roauc.windowHandleForUC != null && preroa_roauc.ShowMessageforNonAdmin)
                        {
                            var messageText = "Enter the admin's email or admin's user ID to proceed.\n\nNote that this email will be used for all subsequent logins\nto Intuit connected services like Payments, Payroll and\nTsheets.";
                            CustomMessageBox.ShowOK(preroa_roauc.windowHandleForUC, messageText, "Intuit account",
                           MessageBoxButton.OK, MessageBoxImage.Warning, 14, true);
                        }
                        else
                        {
                            ManagedCommon.Utils.Tracing.TraceMessage.Info("Since the emailid is empty and showmessagefornonadmin is false, we are showing anything");
                            LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + ("Since the emailid is empty and showmessagefornonadmin is false, we are showing anything"));
                        }
                    }
                    else
                    {
                        //Update the facts here that Admin is trying to create Realm/OII
                        if (OIIREALMMGMT.OnlyLimitedSkipForAdmin())
                        {
                            Helper.IsLimitedSkipEnabledforAdmin = true;
                        }
                        // This comparison runs after the sign-up block, so the isReloadApplicable
                        // value it sets overrides the one set there. The comparison is exact and
                        // happens before Trim. An entry that differs from the stored admin email
                        // only by surrounding spaces therefore counts as different, is stored
                        // trimmed, and requests a reload.
                        if (receivedEmail != Helper.GetTheAdminEmailID())
                        {
                            LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + (":PreROA-User entered emailID/User ID varies from company Admin emailID"));
                            Helper.SetOwnersEmailIDFromPrefs(receivedEmail.Trim());
                            preroa_roauc.isReloadApplicable = true;
                        }
                        else
                        {
                            preroa_roauc.isReloadApplicable = false;
                        }
                        // Facts are first staged with UpdateFactsForTracking. WriteFactsToDB then
                        // persists them, so new facts must be staged before that call.
                        Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OPEN_CF_ADD_USER_FOR_MYSELF, "");
                        Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_REMAININGSKIP_DAYS, NoOfDaysUserSkipped.ToString());
                        Helper.WriteFactsToDB();
                        // For the add-user source, an extra user-level fact is recorded and
                        // written separately from the company facts.
                        if (Helper.SourceWorkflow == "OIIADDUSER")
                        {
                            Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_ADD_USER_ROA_SHOWN, "");
                            Helper.WriteUserFactsToDB();
                        }
                        LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + ":PreROA-User is" + value + " and Procedding to OII from PreROA"));
                        // Opening the next screen touches UI elements, so it runs on the control's
                        // thread. The V3 flow sets the admin email and shows the V2 screen;
                        // otherwise the login window opens.
                        preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                        {
                            if (Helper.isPreRoaV3Enabled)
                            {
                                preroa_roauc.SetAdminEmailAndShowRoaV2();
                            }
                            else
                            {
                                preroa_roauc.LoginWindow();
                            }
                        });
                    }
                }
                else if (value == "SomeOne")
                {
                    string myCompanyMessage = "We're unable to sign you in at the moment. Only users, who own/manage the company and its financial actions should sign in.";
                    string crmMessage = "We're unable to sign you in at the moment. Only users, who own/manage the company and its financial actions should sign in.";
                    int fontSize = 14;//ROA Desc Msgs on PreROA-OII-Service Screen
                    //increment the counter here
                    //RED-5500 IPPtoElimReminderMes
                    Helper.UpdateIAmNotAdminButtonCount();
                    //Left Navigation I am not an admin
                    if (Helper.SomeElseMaxSkipCount - Helper.getSomeOneElseSkipCount() <= 0 && preroa_roauc.ShowMessageforNonAdmin)
                    {
                        string theMessage = "Non-Admin skips exhausted. Login as Admin.";
                        CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, theMessage, "Sign in reminder", MessageBoxButton.OK,
                        MessageBoxImage.Warning, fontSize, "0", "0");
                        return;
                    }
                    // Cleared here. The add-user case sets it back to true, while the other cases
                    // leave it false.
                    preroa_roauc.bUserClosedManually = false;
                    // Defaults to MYCOMPANY. It is recorded as a fact only when a case below
                    // switches to the email-reminder flow.
                    Helper.CurrentExecutionFlow execFlow = Helper.CurrentExecutionFlow.MYCOMPANY;
                    // Matching is exact and case-sensitive. Most cases follow one pattern: with
                    // ShowMessageforNonAdmin set, they either start the email-reminder screen
                    // (when that feature is enabled) or show a message box; without it, they
                    // report SKIP through callBack.
                    switch (Helper.SourceWorkflow)
                    {
                        // This source only shows an explanatory message, whatever
                        // ShowMessageforNonAdmin says, and reports no SKIP status.
                        case "AppShell : PayrollEquifaxConsentPlugin":
                            preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                            {
                                string messageText = "We're unable to complete your request at this moment.Only admin who owns/manages the company and its financial actions should set up an Intuit Account.\n\n Contact your admin to complete this request.";
                                CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, messageText,
                                "Income and employment verification", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, "", "0");
                            });
                            break;
                        case "MyCompany":
                            if (preroa_roauc.ShowMessageforNonAdmin)
                            {
                                if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
                                {
                                    // The flag is set before the reminder screen is shown. It is
                                    // read again below to decide which user facts to write and
                                    // whether to close the window.
                                    preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                    //show remind me screen
                                    preroa_roauc.ShowEmailReminderWindow();
                                    execFlow = Helper.CurrentExecutionFlow.MYCOMPANY;
                                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in MyCompany"));
                                }
                                else
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {                                 
                                        CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, myCompanyMessage, "Sign in deferred", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, "", "0");
                                    });
                                }
                                
                            }
                            else
                            {
                                preroa_roauc.callBack(RoaStatus.SKIP);
                            }
                            break;
                        case "CRM":
                            if (preroa_roauc.ShowMessageforNonAdmin)
                            {
                                if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
                                {
                                    preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                    //show remind me screen
                                    preroa_roauc.ShowEmailReminderWindow();
                                    execFlow = Helper.CurrentExecutionFlow.CRM;
                                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in CRM"));
                                }
                                else
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {
                                        CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, crmMessage, "Sign in deferred", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, "", "0");
                                    });
                                }
                            }
                            else
                            {
                                preroa_roauc.callBack(RoaStatus.SKIP);
                            }
                            break;
                        // This source reuses the crmMessage text in its message box.
                        case "PAYROLL_ACT_DD":
                            if (preroa_roauc.ShowMessageforNonAdmin)
                            {
                                if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
                                {
                                    preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                    //show remind me screen
                                    preroa_roauc.ShowEmailReminderWindow();
                                    execFlow = Helper.CurrentExecutionFlow.PAYROLLDD;
                                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in Payroll"));
                                }
                                else
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {                                   
                                        CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, crmMessage, "Sign in deferred", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, "", "0");
                                    });
                                }
                            }
                            else
                            {
                                preroa_roauc.callBack(RoaStatus.SKIP);
                            }
                            break;
                        // Follows the common pattern, then always sets both close flags, whichever
                        // branch ran. Later this source also passes the window-closing check
                        // below, even when _cb is not null.
                        case "OIIADDUSER":
                            string addUserMessage = "We're unable to complete your request at this moment. Only admin, who owns/manages the company and its financial actions, should create an Intuit account and add users.";
                            if (preroa_roauc.ShowMessageforNonAdmin)
                            {
                                if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
                                {
                                    preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                    //show remind me screen
                                    preroa_roauc.ShowEmailReminderWindow();
                                    execFlow = Helper.CurrentExecutionFlow.OIIADDUSER;
                                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in AddUser"));
                                }
                                else
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {                                      
                                        CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, addUserMessage, "Info", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, "", "0");
                                    });
                                }
                            }
                            else
                                preroa_roauc.callBack(RoaStatus.SKIP);

                            preroa_roauc.closeWithoutWarning = true;
                            preroa_roauc.bUserClosedManually = true;
                            break;
                        // File-open source. It records the skip and reminder bookkeeping before
                        // deciding between the reminder screen and the message. Unlike the other
                        // cases, it also updates skip counts, block flags and back-button facts.
                        case "OIIFILEOPEN":
                            // The remind-me date is derived from the configured number of days for
                            // non-admin reminders. Today's date is formatted as month/day/year
                            // text and passed with it.
                            int isomeoneElseLimitedDays = OIIREALMMGMT.GetSomeoneElseRemindMeDays();
                            String remindMeDate = Helper.getRemindMeDate(isomeoneElseLimitedDays.ToString());
                            String date = DateTime.Today.ToString("MM/dd/yyyy");
                            // The reminder date is stored unless all three hold: the close-button
                            // flow is enabled, it is at the hard-block state, and hard block is
                            // enabled in configuration.
                            if (!(preroa_roauc.isNonAdminCloseButtonFlowEnabled && preroa_roauc.emailReminderUICodeCloseButtonFlow == PREROA_ROAUC.EmailReminderUICodeCloseButtonFlow.AT_MAXEMAILSENT_COUNT_HARDBLOCK && OIIREALMMGMT.IsNonAdminEmailReminderHardBlockEnabled()))
                            {
                                PREROA_ROAUC.SetTheReminderDate(remindMeDate, date);
                            }
                            //updates the no of times I am not admin button has been clicked
                            Helper.updatesomeOneElseSkipCount();
                            preroa_roauc.UpdateNonAdminFlowExecutedCountAtFileOpen();
                            // When the remind-me option is not offered, this records that the
                            // non-admin path was still used.
                            if (!preroa_roauc.ShowRemindMeOption)
                            {
                                Helper.updateSomeoneElseIsbeingUsedEvenAfterBlock();
                            }
                            string UserMessage = Helper.returnDisplayMessageforSomeoneElse(isomeoneElseLimitedDays);
                            // A company that is currently blocked gets its block flag updated to
                            // "0" here.
                            if (preroa_roauc.isBlocked)
                            {
                                Helper.UpdateCompanyFlagToDenoteBlock("0");
                            }
                            if (preroa_roauc.ShowMessageforNonAdmin)
                            {
                                if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled())
                                {
                                    preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                    //show remind me screen
                                    preroa_roauc.ShowEmailReminderWindow();
                                    execFlow = Helper.CurrentExecutionFlow.OIIFILEOPEN;
                                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in FileOpen"));
                                }
                                else
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {
                                        // With soft block counting on, the shorter message-box
                                        // overload and the "deferred" title are used. Otherwise
                                        // the message box also receives the remind-me day count.
                                        if (Helper.IsSoftBlockCountEnabled)
                                        {
                                            ManagedCommon.Model.CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, UserMessage,
                                            "Intuit Account set up deferred", MessageBoxImage.Warning);
                                        }
                                        else
                                        {
                                            ManagedCommon.Model.CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, UserMessage,
                                            "Sign in reminder", MessageBoxButton.OK, MessageBoxImage.Warning, fontSize, isomeoneElseLimitedDays.ToString(), "0");
                                        }
                                    });
                                }
                            }
                            else
                            {
                                preroa_roauc.callBack(RoaStatus.SKIP);
                            }
                            // The usage skip count is updated on every file-open path, whether a
                            // message, a reminder screen or a SKIP status was produced.
                            Helper.SetOIICFUsageSKipCount();

                            //Added for Fact tracking OII_BACK_BUTTON_USAGE for AddUser and OII_BACK_BUTTON_CLICK_USAGE for OIIFILEOPEN
                            if (preroa_roauc.backButtonClicked && !Helper.isBackButtonHardBlockDisabled)
                            {
                                Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_BACK_BUTTON_CLICK, "");
                                Helper.UpdateBackButtonStatus();
                            }
                            break;
                        default:
                            // Any source containing the AppShell text (case-insensitive, since
                            // both sides are lowercased) enters the reminder flow when reminders
                            // are enabled. Unlike the named cases, this happens even without
                            // ShowMessageforNonAdmin. Other sources get the message or the SKIP
                            // status.
                            if (OIIREALMMGMT.IsNonAdminEmailReminderEnabled() && Helper.SourceWorkflow.ToLower().Contains(("AppShell").ToLower()))
                            {
                                preroa_roauc.continueWithEmailReminderFlowforNonAdmin = true;
                                //show remind me screen
                                preroa_roauc.ShowEmailReminderWindow();
                                execFlow = Helper.CurrentExecutionFlow.APPSHELL;
                                LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going to NonAdmin flow in AppShell"));
                            }
                            else
                            {
                                if (preroa_roauc.ShowMessageforNonAdmin)
                                {
                                    preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                                    {            
                                        string messageText = "We're unable to complete your request at this moment. Only admin, who owns/manages the company and its financial actions, should create an Intuit account.";
                                        ManagedCommon.Model.CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, messageText,
                                        "Info", MessageBoxButton.OK, MessageBoxImage.Warning,fontSize, "", "0");
                                    });
                                }
                                else
                                {
                                    preroa_roauc.callBack(RoaStatus.SKIP);
                                }
                            }
                            break;

                    }
                    // Every case that did not return above reaches this point. The skip-count fact
                    // is read after the increments made earlier in this call.
                    LogMessage((preroa_roauc.CURRENT_TRACKING_WINDOW + "User has selected I'm not the admin."));                  
                    //update fact tracking
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OPEN_CF_ADD_USER_FOR_SOMEONEELSE, "");
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_REMAININGSKIP_DAYS, NoOfDaysUserSkipped.ToString());
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_NONADMIN_SKIP_COUNT, Helper.getSomeOneElseSkipCount().ToString());
                    Helper.UpdateFactsForTracking(Helper.OIIFactsFields.OII_FACTS_OII_NONADMIN_SKIPPED, "");
                    Helper.WriteFactsToDB();
                    // User-level facts are written only when the reminder flow was chosen. The
                    // flow enum goes in as its integer value, and the block state only when the
                    // close-button flow is enabled.
                    if (preroa_roauc.continueWithEmailReminderFlowforNonAdmin)
                    {
                        Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWSHOWN, "");
                        Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_CURRENTFLOW, ((int)execFlow).ToString());
                        if (preroa_roauc.isNonAdminCloseButtonFlowEnabled)
                            Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_BLOCKSTATE, ((int)preroa_roauc.emailReminderUICodeCloseButtonFlow).ToString());
                        Helper.WriteUserFactsToDB();

                    }
                    // The window is closed after a message box, but not when the reminder screen
                    // has taken over. This method only ever sets
                    // continueWithEmailReminderFlowforNonAdmin to true, never back to false. Any
                    // true value already on the control therefore also prevents this close.
                    if (preroa_roauc._cb == null || Helper.SourceWorkflow == "OIIADDUSER")
                    {
                        if (preroa_roauc.ShowMessageforNonAdmin && !preroa_roauc.continueWithEmailReminderFlowforNonAdmin)
                        {
                            preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                            {
                                preroa_roauc.windowHandleForUC?.Close();
                            });

                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Failures in either branch close the window with the NONE status and true as the
                // warning argument.
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Exception is encountered in the continue form in preroaroawindow " + e.Message);
                preroa_roauc.CloseWindowWithOrWithoutWarning(true, RoaStatus.NONE);
            }
        }

        /// <summary>
        /// Returns "E2E" when the configuration has any non-empty value under that key, and "PROD"
        /// otherwise. "PROD" is also returned if the lookup throws, because the catch leaves the
        /// initial value in place.
        /// </summary>
        public string GetQBEnvironment()
        {
            string value = "PROD";
            try
            {
                if (!String.IsNullOrEmpty(Helper.GetConfigValuefromQBEnvironment("IUS")))
                {
                    value = "E2E";
                }
                else
                {
                    value = "PROD";
                }
            }
            catch (Exception)
            {
            }
            return value;
        }
        //RFA PreROA-5182
        public void RFA_ContinueForm(Object obj, Object EMail)
        {
            ProxyToQB.LogMessage("Entering RFA_ContinueForm... ");
            try
            {
                var value = obj.ToString();
                var receivedEmail = "";
                if (EMail != null)
                {
                    receivedEmail = EMail.ToString();
                }
                if (ProxyToQB.IsAdminUser())
                {
                    if (receivedEmail != Helper.GetMMAUserIdOfRealm())
                    {
                        ProxyToQB.LogMessage("Request for Access : Guest user entered emailID/User ID varies from MMA emailID");
                        preroa_roauc.isReloadApplicable = true;
   
                        preroa_roauc.guestUserID = receivedEmail;
                    }
                }
                else
                {
                    preroa_roauc.isReloadApplicable = true;
                    preroa_roauc.guestUserID = receivedEmail;

                }
                // Track when PreROA shows Request for Access Screen
                if (Helper.HasRealmID() && Helper.ShowRFA)
                {
                    RFAHelper.FactTrackWhenUserViewedRFAROA(Helper.SourceWorkflow);
                }
                preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                {
                    preroa_roauc.LoginWindow();
                });
            }
            catch (Exception e)
            {
                ProxyToQB.LogErrorMessage("Request for Access : Exception is encountered in ContinueRFA Form. Exception=" + e.Message);
                preroa_roauc.CloseWindowWithOrWithoutWarning(true, RoaStatus.NONE);
            }
        }

        /// <summary>
        /// Closes the realm window with the MMA_SUCCESS status, passing true as the warning
        /// argument.
        /// </summary>
        public void ServerEndPointToCloseRealmWindow()
        {
            preroa_roauc.CloseWindowWithOrWithoutWarning(true, RoaStatus.MMA_SUCCESS);
        }

        public string GetAdminEmailID()
        {
            return Helper.GetTheAdminEmailID();
        }

        /// <summary>
        /// Tries the template company name first and falls back to the file name when it is empty.
        /// An empty result is logged as an error but still returned. The second lookup runs only
        /// when the first returned empty, so any exception leaves the result empty.
        /// </summary>
        public string GetCompanyName()
        {
            string sCompanyName = string.Empty;
            try
            {
                sCompanyName = FEATURESBRIDGE.GetCompanyNameForTemplate();

                if (String.IsNullOrEmpty(sCompanyName))
                {
                    sCompanyName = FEATURESBRIDGE.GetCompanyFileNameOnly();
                }

                if (String.IsNullOrEmpty(sCompanyName))
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("RealmMgmt::Company Name is empty");
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("RealmMgmt::Exception to get Company Name" + ex.Message);
            }
            return sCompanyName;
        }

        /// <summary>
        /// Unlike GetCompanyName, this has no try block, so a lookup exception reaches the caller.
        /// </summary>
        public string GetLegalCompanyName()
        {
            return FEATURESBRIDGE.GetCompanyName();
        }

        public string GetSourceFlow()
        {
            return Helper.SourceWorkflow;
        }

        /// <summary>
        /// Returns "TRUE" when the stored count is strictly above NothingIsLeft, or equals
        /// DontRemindMeWindow. ContinueForm instead uses "at or above" NothingIsLeft.
        /// </summary>
        public string GetIsUserSkipped()
        {
            if (Helper.noOfDaysUserHasSkipped > (int)PREROA_ROAUC.FLAGSTOSHOWREMINDMEWINDOW.NothingIsLeft || Helper.noOfDaysUserHasSkipped == (int)PREROA_ROAUC.FLAGSTOSHOWREMINDMEWINDOW.DontRemindMeWindow)
            {
                return "TRUE";
            }
            return "FALSE";
        }

        //RED-5500 IPPtoElimReminderMes
        public bool GetIsAdminSkipsExhausted()
        {
            bool bIsAdminSkipsExhausted = false;
            if (Helper.IsSoftBlockCountEnabled)
            {
                bIsAdminSkipsExhausted = Helper.GetDBOIICFUsageSKipCount() >= Helper.GetUserSkipCount();
                if (bIsAdminSkipsExhausted)
                {
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_PREROA_V3_ADM_SFTBLOCK_SHOWN, "1");
                }
            }
            return bIsAdminSkipsExhausted;
        }

        /// <summary>
        /// Exhausted when the maximum minus the current count is zero or less: a maximum of 5 with
        /// 6 used gives -1, so true. The result is always false when soft block counting is off.
        /// </summary>
        public bool GetIsNonAdminSkipsExhausted()
        {
            bool bIsNonAdminSkipsExhausted = false;
            if (Helper.IsSoftBlockCountEnabled)
            {
                bIsNonAdminSkipsExhausted = (Helper.SomeElseMaxSkipCount - Helper.getSomeOneElseSkipCount()) <= 0;
            }
            return bIsNonAdminSkipsExhausted;
        }

        //RFC-47
        public bool GetIsNonAdminMaxReminderEmailsReached()
        {
            bool bIsNonAdminEmailReminderReachedMaxEmails = false;
            if (OIIREALMMGMT.IsNonAdminEmailReminderHardBlockEnabled() && OIIREALMMGMT.GetNonAdminEmailReminderCount() >= OIIREALMMGMT.GetNonAdminEmailReminderMaxEmailSentCount())
            {
                bIsNonAdminEmailReminderReachedMaxEmails = true;
                Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_PREROA_V3_EMAIL_REMINDER_EXHAUSTED, "1");
            }
            return bIsNonAdminEmailReminderReachedMaxEmails;
        }

        //RED-5500 IPPtoElimReminderMes
        public int GetNonAdminSkipDays()
        {
            return OIIREALMMGMT.GetSomeoneElseRemindMeDays();
        }

        public bool GetIsSignupEnabled()
        {
            return Helper.isIUSSignUpEnabled;
        }

        /// <summary>
        /// True once at least one usage skip has been stored.
        /// </summary>
        public bool GetHasAdminSkippedEarlier()
        {
            return Helper.GetDBOIICFUsageSKipCount() > 0;
        }

        //RED-5500 IPPtoElimReminderMes
        public int GetNumberofDaysUserSkipped()
        {
            return Helper.noOfDaysUserHasSkipped;
        }

        public int GetNumberOfCFSkips()
        {
            return Helper.GetDBOIICFUsageSKipCount();
        }

        public int GetMaxSkips()
        {
            return Helper.GetUserSkipCount();
        }

        //RED-5500 IPPtoElimReminderMes
        public bool IsSoftBlockEnabled()
        {
            return Helper.IsSoftBlockCountEnabled;
        }

        public bool GetIsPayrollEnabled()
        {
            return Helper.IsPayrollEnabled();
        }

        public bool IsTsheetsActivated()
        {
            return Helper.IsTSheetsActivated();
        }

        public bool DoesPaymentsExist()
        {
            return Helper.IsPaymentsRealmExist();
        }
        public bool isProPremierPlusSKU()
        {
            return OIIREALMMGMT.isProPremierPlusSKU();
        }
        /// <summary>
        /// Returns the enum member's name, not its number.
        /// </summary>
        public string GetCurrentWorkflow()
        {
            return Helper.currentworkflow.ToString();
        }

        //RFA PreROA-5182
        // email in the textbox would be same as MMA email of the realm, if current user is Admin user.
        // else it would be current user's email, i.e guest user email which is captured from login result to server
        public string GetMMAUserIdOfRealm()
        {
            // Admin users always get the realm's user ID. For other users, the invite email is
            // looked up twice: once for the emptiness test and once for the result. The realm ID
            // is used when the invite email is empty.
            if (ProxyToQB.IsAdminUser())
            {
                return Helper.GetMMAUserIdOfRealm();
            }
            if (!ManagedConfigEngine.Helper.IsNullOrEmpty(ProxyToQB.GetUserEmailForWhichInviteWasSent()))
            {
                return ProxyToQB.GetUserEmailForWhichInviteWasSent();
            }
            else
            {
                return Helper.GetMMAUserIdOfRealm();
            }
        }
        //RFA PreROA-5182
        //SybaseRoles of current user
        public string GetCurrentUserSybaseRoles()
        {
            return RFAHelper.SybaseRolesOfCurrentUser;
        }
        //RFA PreROA-5182
        //QB Major Version Info
        public string GetQBMajorVersion()
        {
            return ProxyToQB.GetQBMajorVersion().ToString();
        }

        public string GetSybaseUserRole()
        {
            if (ProxyToQB.IsAdminUser())
            {
                return "Admin";
            }
            return "NonAdmin";
        }

        public bool ShowRFAPreROA()
        {
            return Helper.ShowRFA;
        }

        public string GetCurrentSKU()
        {
            return Helper.GetCurrentSKU();
        }

        /// <summary>
        /// Returns "Disable" only when the flag is false, and an empty string otherwise.
        /// </summary>
        public string GetDisableSomeoneElse()
        {
            if (Helper.IsEnableSomeOneElse == false)
            {
                return "Disable";
            }
            return "";
        }
        /// <summary>
        /// Every message goes to both the login-sync tracker and the trace log, in that order.
        /// </summary>
        private void LogMessage(string message)
        {
            Helper.TrackLoginSync(message);
            ManagedCommon.Utils.Tracing.TraceMessage.Info(message);
        }

        //PRE-ROA-RO-in-TE
        public bool ShowCloseButtonInRFAPreROAWindow()
        {
            try
            {
                if (Helper.HasRealmID() && Helper.ShowRFA)
                {
                    if ((Helper.SourceWorkflow == PointOfNeed.FileOpen.ToString()) || (Helper.SourceWorkflow == PointOfNeed.MyCompany.ToString()))

                    {
                        if (RFADCEConfig.IsHardBlockEnabled() || RFADCEConfig.IsSoftBlockEnabled() || (!RFADCEConfig.IsNoBlockEnabled()))
                        {
                            return false;
                        }
                        else
                        {
                            return true;
                        }
                    }

                    return RFADCEConfig.IsShowCancelButtonPreRoaEnabled();
                }
            }
            catch (Exception ex)
            {
                ProxyToQB.LogErrorMessage("Request For Access : ShowCancelButtonInRFAPreROAWindow " + ex.ToString());
            }

            return true;
        }

        /// <summary>
        /// The control's day count is returned as text.
        /// </summary>
        public string GetDaysLeftForEmailReminderFlow()
        {
            return this.preroa_roauc.GetNonAdminDaysLeftForEmailReminder().ToString();
        }

        /// <summary>
        /// Everything runs inside the UI-thread delegate, and errors are logged there. Invoke
        /// therefore does not pass them back to the caller.
        /// </summary>
        public void ShowPreROAWindow()
        {
            preroa_roauc.Dispatcher.Invoke((Action)delegate ()
            {
                try
                {
                    LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer going back to PreROA Window");
                    if (preroa_roauc.windowHandleForUC != null)
                        preroa_roauc.windowHandleForUC.Title = "Intuit account";
                    preroa_roauc.ShowPreROAWindow();
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error(" IAMNOTADMIN: Error in ShowPreROAWindow method:" + e.Message);
                }
            });
        }

        /// <summary>
        /// Picks template 2, or 4 when the close-button flow is enabled and the workflow is
        /// AttachEnabled. It sends the email and stores the status on the control. It then shows
        /// the status screen on the UI thread. The completed fact "2" is written after both success
        /// and failure, but not when an exception occurs; that path shows the status screen marked
        /// FAILURE.
        /// </summary>
        public void SendEmailReminder(string adminEmailId, string userEmailId)
        {
            //Send Email Reminder to Admin, to open QB Application and run Preroa manually.
            try
            {
                int templateType = 2;
                if (this.preroa_roauc.isNonAdminCloseButtonFlowEnabled && Helper.currentworkflow == Helper.CurrentWorkflow.AttachEnabled)
                {
                    templateType = 4;
                }
                EmailNotificationHelper notificationHelper = new EmailNotificationHelper();
                if (notificationHelper.sendEmail(adminEmailId, userEmailId, templateType) == EmailNotificationStatus.SUCCESS)
                {
                    this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.SUCCESS;
                    this.preroa_roauc.UpdateEmailReminderCounter();
                    if (this.GetSourceFlow() == "OIIFILEOPEN")
                    {
                        // For the file-open source, the hard-block check runs when the
                        // close-button flow is enabled or the UI code is at IN_MIDDLE or later.
                        // Hard block applies when the close-button flow is at its hard-block
                        // state, or, without that flow, when the current count exceeds the
                        // maximum: a maximum of 3 with a current count of 4 gives
                        // SUCCESS_HARDBLOCK.
                        if (this.preroa_roauc.isNonAdminCloseButtonFlowEnabled || this.preroa_roauc.emailReminderUICode >= PREROA_ROAUC.EmailReminderUICode.IN_MIDDLE)
                        {
                            this.preroa_roauc.SetOIICurrentEmailReminderCount();
                            if ((this.preroa_roauc.isNonAdminCloseButtonFlowEnabled && this.preroa_roauc.emailReminderUICodeCloseButtonFlow == PREROA_ROAUC.EmailReminderUICodeCloseButtonFlow.AT_MAXEMAILSENT_COUNT_HARDBLOCK) || (!this.preroa_roauc.isNonAdminCloseButtonFlowEnabled && this.preroa_roauc.currentEmailReminderCount > this.preroa_roauc.maxEmailReminderCount))
                            {
                                LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer reached Hard Block");
                                this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.SUCCESS_HARDBLOCK;
                            }
                        }
                    }
                    LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Email Sent Successfully");
                }
                else
                {

                    this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.FAILURE;
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("IAMNOTADMIN: Email Sent Failed" + notificationHelper.intuit_tid);
                }

                preroa_roauc.Dispatcher.Invoke(delegate ()
                {
                    if (preroa_roauc.windowHandleForUC != null)
                        preroa_roauc.windowHandleForUC.Title = "Request sent";
                    // The admin email stored here is what GetAdminReminderEmailId later returns
                    // and may store in preferences.
                    this.preroa_roauc.adminReminderEmailId = adminEmailId;
                    this.preroa_roauc.SetTheBrowserForEmailStatus();
                    this.preroa_roauc.ShowEmailStatusWindow();
                });
                string completed = "2";
                Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED, completed);
                Helper.WriteUserFactsToDB();
            }
            catch (Exception e)
            {
                preroa_roauc.Dispatcher.Invoke(delegate ()
                {
                    if (preroa_roauc.windowHandleForUC != null)
                        preroa_roauc.windowHandleForUC.Title = "Request sent";
                    this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.FAILURE;
                    this.preroa_roauc.adminReminderEmailId = adminEmailId;
                    this.preroa_roauc.SetTheBrowserForEmailStatus();
                    this.preroa_roauc.ShowEmailStatusWindow();
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("IAMNOTADMIN: Error in SendEmailReminder method showing Failure UI screen:" + e.Message);
                });
            }
        }

        /// <summary>
        /// Closes the window first and then the company file, both on the UI thread. Exceptions
        /// passed back through Invoke are caught and logged.
        /// </summary>
        public void CloseCompanyFile()
        {
            try
            {
                preroa_roauc.Dispatcher.Invoke((Action)delegate ()
                {
                    LogMessage(preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer Closing Company File due to Hard Block");
                    preroa_roauc.windowHandleForUC?.Close();
                    OIIREALMMGMT.CloseCompanyFile();
                });
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("IAMNOTADMIN: Error in CloseCompanyFile method:" + e.Message);
            }
        }

        /// <summary>
        /// With the close-button flow, the stored enum's integer value is returned. Otherwise the
        /// control computes the code, which is also staged as the block-state fact. "0" is returned
        /// if that computation throws.
        /// </summary>
        public string GetEmailReminderStatusCode()
        {
            string uicode = "0";
            if (preroa_roauc.isNonAdminCloseButtonFlowEnabled)
            {
                uicode = ((int)preroa_roauc.emailReminderUICodeCloseButtonFlow).ToString();
            }
            else
            {
                try
                {
                    uicode = ((int)this.preroa_roauc.GetEmailReminderUICode()).ToString();
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_BLOCKSTATE, uicode);
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error(" IAMNOTADMIN: Error in GetEmailReminderStatusCode method:" + e.Message);
                }
            }
            return uicode;
        }
        public string GetEmailSentStatusCode()
        {
            string uicode = ((int)this.preroa_roauc.emailStatusUICode).ToString();
            return uicode;
        }

        /// <summary>
        /// A getter with a side effect. When the stored reminder email differs exactly from the
        /// admin email, it is trimmed and saved to preferences before being returned. Exceptions
        /// are logged, and the stored value is returned as it stands.
        /// </summary>
        public string GetAdminReminderEmailId()
        {
            try
            {
                if (this.preroa_roauc.adminReminderEmailId != Helper.GetTheAdminEmailID())
                {
                    LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + ("IAMNOTADMIN: Customer Email input varies from company Admin emailID"));
                    Helper.SetOwnersEmailIDFromPrefs(this.preroa_roauc.adminReminderEmailId.Trim());
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("IAMNOTADMIN: Error in GetAdminReminderEmailId method:" + e.Message);
            }
            return this.preroa_roauc.adminReminderEmailId;
        }

        /// <summary>
        /// These bridge wrappers return an empty string, or do nothing, when the bridge call
        /// throws.
        /// </summary>
        public string GetCompanyFileNameOnly()
        {
            string sCompanyfilePath = string.Empty;
            try
            {
                sCompanyfilePath = FEATURESBRIDGE.GetCompanyFileNameOnly();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in Featuresbridge.GetCompanyFileNameOnly() method:" + e.Message);
            }
            return sCompanyfilePath;
        }
        public string GetMyCompanyName()
        {
            string sCompanyName = string.Empty;
            try
            {
                sCompanyName = FEATURESBRIDGE.GetMyCompanyName();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in Featuresbridge.GetMyCompanyName() method:" + e.Message);
            }
            return sCompanyName;
        }
        public void SetMyCompanyName(string companyName)
        {
            try
            {
                FEATURESBRIDGE.SetMyCompanyName(companyName);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in Featuresbridge.SetMyCompanyName() method:" + e.Message);
            }
        }
        public string GetCompanyFileName()
        {
            string sCompanyFileName = string.Empty;
            try
            {
                sCompanyFileName = FEATURESBRIDGE.GetCompanyFileName();
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in Featuresbridge.GetCompanyFileName() method:" + e.Message);
            }
            return sCompanyFileName;
        }

        //common function to handle web browser setup
        public void RedirectToSendEmail()
        {
            try
            {
                
                preroa_roauc.SetTheBrowserForNonAdminEmailSendV2();
                
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in RedirectToSendEmail method:" + e.Message);
            }

        }

        /// <summary>
        /// A non-string argument throws on the cast and is only logged. A matching email is not
        /// rewritten, while a differing one is saved trimmed.
        /// </summary>
        public void SetAdminEmaildIdV2(object value)
        {

            //Action to capture the adminemail changed ... we need this to be set first before the user clicks on continue

            try
            {
                string passedEmailId = (string)value;

                if (passedEmailId != Helper.GetTheAdminEmailID())
                {
                    Helper.SetOwnersEmailIDFromPrefs(passedEmailId.Trim());
                }
            }
            catch (Exception ex)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in SetAdminEmaildIdV2 method:" + ex.Message);
            }


        }

        /// <summary>
        /// Moves the header control forward on the UI thread. Exceptions are logged.
        /// </summary>
        public void MoveToNextScreen()
        {
            try
            {
                preroa_roauc.Dispatcher.Invoke(delegate ()
                {
                    preroa_roauc.headerControl.MoveToNextScreen();
                });

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in EnableProceedButton method:" + e.Message);

            }
        }

        /// <summary>
        /// Moves the header control back on the UI thread. Exceptions are logged.
        /// </summary>
        public void MoveToBackScreen()
        {
            try
            {
                preroa_roauc.Dispatcher.Invoke(delegate ()
                {
                    preroa_roauc.headerControl.MoveToBackScreen();
                });

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in EnableProceedButton method:" + e.Message);

            }

        }

        /// <summary>
        /// Hides both email views, then shows either the V2 browser view (after hiding the older
        /// view) or the older view, depending on the browser setting. The header then steps back.
        /// The role text only chooses which log line to write: "admin" or "nonadmin".
        /// </summary>
        public void MoveToBackScreenAndShowPreroa(object selectedRole)
        {
            preroa_roauc.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    preroa_roauc.viewboxAskEmailIdToSendMailWebBrowser.Visibility = Visibility.Hidden;
                    preroa_roauc.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
                    if (Helper.isCefBrowserEnabled)
                    {
                        preroa_roauc.viewboxPreroa.Visibility = Visibility.Hidden;
                        preroa_roauc.viewboxCefBrowV2.Visibility = Visibility.Visible;
                        preroa_roauc.MoveToPreRoaScreenV2();
                    }
                    else
                    {
                        preroa_roauc.viewboxPreroa.Visibility = Visibility.Visible;
                    }
                    preroa_roauc.headerControl.MoveToBackScreen();
                    string selectedrole = (string)selectedRole;
                    if (selectedrole == "admin")
                    {
                        LogMessage("PREROAV3:ProvideYourEMail window is loaded and back button is clicked");
                    }
                    if (selectedrole == "nonadmin")
                    {
                        LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and back button is clicked");
                    }
                   
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in EnableProceedButton method:" + e.Message);

                }
            });

        }

        /// <summary>
        /// With the browser setting on, the email view stays hidden and the V2 screen is used;
        /// otherwise the older email view is shown. The header then steps forward either way.
        /// </summary>
        public void MoveToAdminScreen()
        {
            preroa_roauc.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    LogMessage("PREROAV3:SelectYourRole window is loaded and admin role is selected");
                    preroa_roauc.viewboxPreroa.Visibility = Visibility.Hidden;
                    if (Helper.isCefBrowserEnabled)
                    {
                        preroa_roauc.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Hidden;
                        preroa_roauc.MoveToAdminScreenV2();
                    }
                    else
                    {
                        preroa_roauc.viewboxAskAdminEmailIDWebBrowser.Visibility = Visibility.Visible;
                    }
                    preroa_roauc.headerControl.MoveToNextScreen();
                    LogMessage("PREROAV3:ProvideYourEmail window is loaded");
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in MoveToAdminScreen method:" + e.Message);

                }
            });

        }

        /// <summary>
        /// Reuses ContinueForm's non-admin path with no email. ContinueForm catches its own
        /// exceptions, so this catch mostly covers the log call.
        /// </summary>
        public void MoveToNonAdminScreen()
        {

            try
            {
                LogMessage("PREROAV3:SelectYourRole window is loaded and nonadmin role is selected");
                ContinueForm("SomeOne", null);


            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in MoveToNonAdminScreen method:" + e.Message);

            }


        }

        /// <summary>
        /// The cast throws for a non-string argument, and that is caught here before ContinueForm
        /// runs. The original object, not the cast value, is what ContinueForm receives.
        /// </summary>
        public void SetAdminEmailAndShowRoa(object passedEmailID, object IsIUSAccountAvailable)
        {
            try
            {
                LogMessage("PREROAV3:ProvideYourEMail window is loaded and Proceed button is clicked");
                string adminEmailID = (string)passedEmailID;
                ContinueForm("Admin", passedEmailID, IsIUSAccountAvailable);
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in EnableProceedButton method:" + e.Message);

            }
        }

        /// <summary>
        /// Unlike the file-open branch, this always stores the reminder date. It increments the
        /// skip-for-now count and shows a modal message that blocks until dismissed. Only after
        /// that does it close the window with false as the warning argument and the NONE status.
        /// </summary>
        public void NonAdminSkipForNow()
        {
            preroa_roauc.Dispatcher.Invoke(delegate ()
            {


                try
                {
                    int isomeoneElseLimitedDays = OIIREALMMGMT.GetSomeoneElseRemindMeDays();
                    String remindMeDate = Helper.getRemindMeDate(isomeoneElseLimitedDays.ToString());
                    String date = DateTime.Today.ToString("MM/dd/yyyy");
                    PREROA_ROAUC.SetTheReminderDate(remindMeDate, date);


                    //RED-5500 IPPtoElimReminderMes
                    var userMessage = Helper.returnDisplayMessageforSomeoneElse(isomeoneElseLimitedDays);
                    //updates the skip for now count
                    Helper.UpdateSkipForNowCount();



                    ManagedCommon.Model.CustomMessageBox.ShowOKMsg(preroa_roauc.windowHandleForUC, userMessage, "Sign in reminder",
                     MessageBoxButton.OK, MessageBoxImage.Warning, 14, isomeoneElseLimitedDays.ToString(), "0");

                    preroa_roauc?.CloseWindowWithOrWithoutWarning(false, RoaStatus.NONE);
                    LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and skipfornow is clicked :");
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in ClosePreRoaV2Window method:" + e.Message);
                }
            });

        }

        public void ClosePreRoaV2Window()
        {
            preroa_roauc.Dispatcher.Invoke(delegate ()
            {
                try
                {
                    // Closes with false as the warning argument and the NONE status, inside the
                    // UI-thread delegate so errors are logged there.
                    preroa_roauc?.CloseWindowWithOrWithoutWarning(false, RoaStatus.NONE);
                    LogMessage("PREROAV3:EmailSentPage window is loaded and OK button is clicked");
                }
                catch (Exception e)
                {
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in ClosePreRoaV2Window method:" + e.Message);
                }
            });
        }
        /// <summary>
        /// The window is closed through the control first. CloseCompanyFile then tries the window
        /// handle again through its null-conditional and closes the company file.
        /// </summary>
        public void CloseCompanyFile_V2()
        {
            try
            {
                preroa_roauc?.CloseWindowWithOrWithoutWarning(false, RoaStatus.NONE);
                CloseCompanyFile();
                LogMessage("PREROAV3:EmailSentPage window is loaded and CloseCompany button is clicked");
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in CloseCompanyFile_V2 method:" + e.Message);
            }
        }
        /// <summary>
        /// Uses the configured help URL, or the built-in learn-more URL when the setting is empty.
        /// It opens the URL through a host command with external=y. There is no try block, so a
        /// non-string screen argument throws to the caller.
        /// </summary>
        public void PreroaV3_Learnmore_Click(object screen)
        {
            string value = ManagedConfigEngine.ConfigEngine.Instance.GetValue("REALMMANAGEMENT", "HELP_URL");
            if (String.IsNullOrEmpty(value))
            {
                value = PreRoaUrls.LEARNMORE_V3_URL;
            }
            string screen1 = (string)screen;
            LogMessage("PREROAV3:" + screen1 + " window is loaded and LernMore button is clicked");
            new ProxyToQb().ExecQBCommand("qbw:browser?url=" + value + "&external=y");
        }

        /// <summary>
        /// Only the file-open source asks the helper. Every other source, and any exception, yields
        /// false.
        /// </summary>
        public bool GetStatusOfSkipButton()
        {
            bool isEnabled = false;
            try
            {

                if (Helper.SourceWorkflow == "OIIFILEOPEN")
                {
                    isEnabled = Helper.CheckIfSkipForNowIsExhausted();
                }

            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in GetStatusOfSkipButton method:" + e.Message);
            }
            string isenabled = isEnabled ? "isenabled" : "isdisabled";
            LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and skipfornow is :" + isenabled);
            return isEnabled;
        }



        /// <summary>
        /// All four must hold: hard block enabled, UI code at IN_MIDDLE or later, the file-open
        /// source, and a current count above the maximum (for example 4 against 3). When they do,
        /// the status code is also set to SUCCESS_HARDBLOCK as a side effect.
        /// </summary>
        public bool isNonadminFlowHardblocked()
        {
            bool IsBlocked = false;
            try
            {
                if (OIIREALMMGMT.IsNonAdminEmailReminderHardBlockEnabled()&&this.preroa_roauc.emailReminderUICode >= PREROA_ROAUC.EmailReminderUICode.IN_MIDDLE
               && this.GetSourceFlow() == "OIIFILEOPEN" && this.preroa_roauc.currentEmailReminderCount > this.preroa_roauc.maxEmailReminderCount)
                {
                    LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Customer reached Hard Block");
                    this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.SUCCESS_HARDBLOCK;
                    IsBlocked = true;

                }
                string isblocked = IsBlocked ? "blocked" : "notyetblocked";
                LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and ishardblocked :" + isblocked);
            }
            catch (Exception e)
            {

                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in isNonadminFlowHardblocked method:" + e.Message);
            }
            return IsBlocked;
        }


        /// <summary>
        /// True when any of the three services is active. The shown flag is set in that case and is
        /// never cleared here.
        /// </summary>
        public bool isConnectedServiceEnabled()
        {
            bool isEnabled = false;
            try
            {
                isEnabled = Helper.IsPayrollEnabled() || Helper.IsTSheetsActivated() || Helper.IsPaymentsRealmExist();
                if(isEnabled)
                {
                    Helper.isPreroaConnectedServiceShown = true;
                }
                string status = isEnabled ? "enabled" : "notenabled";
                LogMessage("PREROAV3:connected services are :" + status + "for the company file");

            }
            catch (Exception e)
            {

                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in isConnectedServiceEnabled method:" + e.Message);
            }

            return isEnabled;
        }
        /// <summary>
        /// Seen before when at least one email was sent or skip-for-now was clicked: 0 emails with
        /// 1 skip gives true. If the control were null, Value would throw and the result would stay
        /// false.
        /// </summary>
        public bool IsNonAdminPageAlreadySeenByUser()
        {
            bool isAlreadySeen = false;
            try
            {


                var NumberofEmailSent = preroa_roauc?.GetNumberofEmailsSent();
                int emailsent = NumberofEmailSent.Value;

                int skipforcount = Helper.GetSkipforNowCount_v2();
                if (emailsent > 0 || skipforcount > 0)
                {
                    isAlreadySeen = true;
                }
                string IsSeenBefore = isAlreadySeen ? "HaveSeen" : "FirstTime";
                var res = preroa_roauc?.GetEmailReminderUICode();
                LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and IsNonAdminPageAlreadySeenByUse :" + IsSeenBefore);
                LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and Number of Emails Sent SoFar:" + emailsent.ToString());
                LogMessage("PREROAV3:ProvideEmailToSendEMail window is loaded and Number of times Skip for Now is clicked:" + skipforcount.ToString());
            }
            catch (Exception e)
            {

                ManagedCommon.Utils.Tracing.TraceMessage.Error("Error in GetNumberofEmailsSent method:" + e.Message);
            }
            return isAlreadySeen;
        }


        /// <summary>
        /// The whole body runs on the UI thread. A differing admin email is saved trimmed first,
        /// then template 2 is sent. On success, the counters are updated without the hard-block
        /// checks that SendEmailReminder makes. On failure, the V3 flow shows a message before the
        /// window closes. The completed fact is still written after a failed send, but not after an
        /// exception.
        /// </summary>
        public void SendEmailReminder_v2(object adminEmailIdPassed, object userEmailIdPassed)
        {
            //Send Email Reminder to Admin, to open QB Application and run Preroa manually.
            preroa_roauc.Dispatcher.Invoke(delegate ()
            {
                string adminEmailId = (string)adminEmailIdPassed;
                string userEmailId = (string)userEmailIdPassed;
                try
                {
                    if (adminEmailId != Helper.GetTheAdminEmailID())
                    {
                        Helper.SetOwnersEmailIDFromPrefs(adminEmailId.Trim());

                    }

                    int templateNumber = 2;
                    EmailNotificationHelper notificationHelper = new EmailNotificationHelper();
                    if (notificationHelper.sendEmail(adminEmailId, userEmailId, templateNumber) == EmailNotificationStatus.SUCCESS)
                    {
                        this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.SUCCESS;
                        this.preroa_roauc.UpdateEmailReminderCounter();
                        if (this.GetSourceFlow() == "OIIFILEOPEN")
                        {
                            this.preroa_roauc.SetOIICurrentEmailReminderCount();
                        }
                        if (Helper.isPreRoaV3Enabled)
                        {
                            this.preroa_roauc.SetTheBrowserForEmailStatusV2();
                        }
                        LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Email Sent Successfully");

                    }
                    else
                    {
                        if(Helper.isPreRoaV3Enabled)
                        {
                            if (preroa_roauc.windowHandleForUC != null)
                            {
                                var messageText = "Something is not right. We are not able to email Intuit account setup request to your client at the moment. \nTry again later.";
                                CustomMessageBox.ShowOK(preroa_roauc.windowHandleForUC, messageText, "Intuit Account",
                               MessageBoxButton.OK, MessageBoxImage.Warning, 14, true);
                            }
                        }
                        this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.FAILURE;
                        LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Email Sent Failed");
                        this.preroa_roauc.CloseWindowWithOrWithoutWarning(false, RoaStatus.NONE);
                    }
                    string completed = "2";
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_IAMNOTADMIN_FLOWCOMPLETED, completed);
                    Helper.WriteUserFactsToDB();

                }
                catch (Exception e)
                {
                    if (Helper.isPreRoaV3Enabled)
                    {
                        if (preroa_roauc.windowHandleForUC != null)
                        {
                            var messageText = "Something is not right. We are not able to email Intuit account setup request to your client at the moment. \nTry again later.";
                            CustomMessageBox.ShowOK(preroa_roauc.windowHandleForUC, messageText, "Intuit Account",
                           MessageBoxButton.OK, MessageBoxImage.Warning, 14, true);
                        }
                    }
                    this.preroa_roauc.emailStatusUICode = PREROA_ROAUC.EmailStatusUICode.FAILURE;
                    LogMessage(this.preroa_roauc.CURRENT_TRACKING_WINDOW + "IAMNOTADMIN: Email Sent Failed");
                    ManagedCommon.Utils.Tracing.TraceMessage.Error("send mail v2:" + e.Message);
                    this.preroa_roauc.CloseWindowWithOrWithoutWarning(false, RoaStatus.NONE);
                }

            });
        }



        //QBVersion
        public string GetQBVersion()
        {
            // The major version and the release string are joined with no separator.
            return ProxyToQB.GetQBMajorVersion() + ProxyToQB.GetReleaseString();

        }
        public string GetNonAdminFlowExecutedatFileOpenCount()
        {
            return preroa_roauc.nonAdminFlowExecutedAtFileOpenCount.ToString();
        }
        public bool IsNonAdminEmailReminderCloseButtonFlowEnabled()
        {
            return preroa_roauc.isNonAdminCloseButtonFlowEnabled;
        }
        public bool IsNonAdminEmailReminderHardBlockEnabled()
        {
            return OIIREALMMGMT.IsNonAdminEmailReminderHardBlockEnabled();
        }
        //IsTSheetsWebConnectorIntegrated
        public bool IsTSheetsWebConnectorIntegrated()
        {
            // When integrated, the fact is staged and written at once. Any exception leaves the
            // result false.
            bool isWebConnIntegrated = false;
            try
            {
                isWebConnIntegrated = FEATURESBRIDGE.IsTSheetsWebConnectorIntegrated();
                if (isWebConnIntegrated)
                {
                    Helper.UpdateUserFactsForTracking(Helper.OIIUserFactsFields.OII_FACTS_TSHEETS_WEBCONNECTOR_INTEGRATED, "1");
                    Helper.WriteUserFactsToDB();

                    LogMessage("RealmMgmt::TSheets contextual PreROA is shown for WebConnector Customers");
                }
            }
            catch (Exception e)
            {
                ManagedCommon.Utils.Tracing.TraceMessage.Error("RealmMgmt:: Error in IsTSheetsWebConnectorIntegrated method:" + e.Message);
            }

            return isWebConnIntegrated;
        }
    }


}
