/*
 * Backs the page where the user sets the SQL password. The GoToNextStep command first checks that
 * both entered SecureStrings match. It then asks externProgramsManager to validate the password
 * and, if the policy is met, stores the password as plain text in the installation options and
 * moves on to the open-process check. Failures are reported through PasswordErrorText, whose
 * private setter raises no notification, so each assignment is followed by an explicit
 * OnPropertyChanged. BackToOptions returns to the program selector without touching the entered
 * values.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using IxveNor.Setup.Controls.Command;
using IxveNor.Setup.Controls.ViewModels;
using IxveNor.Setup.Manager.Interfaces.Manager.Installation;
using IxveNor.Setup.Manager.Interfaces.Runtime.Installer;
using IxveNor.Setup.Manager.Manager.Installation;
using IxveNor.Setup.Translation;
using IxveNor.Setup.Wpf.Manager;

namespace IxveNor.Setup.Wpf.ViewModels.Pages;

public class ChangeSqlPasswordViewModel : BaseViewModel
{
    private ISetupRuntimeConfiguration RuntimeConfiguration { get; }
    private ILogger Logger { get; }

    public ChangeSqlPasswordViewModel(IAppManager appManager, ILogger logger, ISetupRuntimeConfiguration configuration, IExternProgramsManager externProgramsManager)
    {
        RuntimeConfiguration = configuration;
        Logger = logger;

        BackToOptions = new RelayCommand(_ => { appManager.NavigateTo<ProgramSelectorViewModel>(); });
        GoToNextStep = new RelayCommand(async _ =>
        {
            // SecureStringEqual returns false when either value is null, so an empty field is
            // reported as a mismatch; passing this check also guarantees that Password is non-null
            // for the conversion below.
            if (!SecureStringEqual(Password, PasswordRepeat))
            {
                PasswordErrorText = Uebersetzung.TT("Die eingegebenen Passwörter stimmen nicht überein.");
                OnPropertyChanged(nameof(PasswordErrorText));

                return;
            }

            var status = externProgramsManager.ValidatePassword(Password);
            // The status from ValidatePassword is handed back to MetPasswordPolicy, and the same
            // status picks the message when the policy is not met.
            if (await externProgramsManager.MetPasswordPolicy(status))
            {
                RuntimeConfiguration.GetInstallationOptions().SqlPassword = SecureStringToString(Password);
                appManager.NavigateTo<CheckOpenProcessesViewModel>();
            }
            else
            {
                switch (status)
                {
                    case ExternProgramsManager.NET_API_STATUS.NERR_PasswordNotComplexEnough:
                        PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist nicht komplex genug.");
                        break;
                    case ExternProgramsManager.NET_API_STATUS.NERR_BadPassword:
                        PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist ungültig.");
                        break;
                    case ExternProgramsManager.NET_API_STATUS.NERR_PasswordTooLong:
                        PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist zu lang.");
                        break;
                    case ExternProgramsManager.NET_API_STATUS.NERR_PasswordTooShort:
                        PasswordErrorText = Uebersetzung.TT("Das eingegebene Passwort ist zu kurz.");
                        break;
                }
                // Statuses other than the four listed leave the previous text in place, yet the
                // change is still raised.
                OnPropertyChanged(nameof(PasswordErrorText));
            }
        });
    }

    public ICommand BackToOptions { get; }
    public ICommand GoToNextStep { get; }

    public SecureString? Password { get; set; }
    public SecureString? PasswordRepeat { get; set; }
    public string? PasswordErrorText { get; private set; }

    /// <summary>
    /// Copies the secure content into unmanaged Unicode memory and reads it into a managed string;
    /// finally zeroes and frees the unmanaged copy even if reading throws.
    /// </summary>
    public string? SecureStringToString(SecureString value) {
        IntPtr valuePtr = IntPtr.Zero;
        try {
            valuePtr = Marshal.SecureStringToGlobalAllocUnicode(value);
            return Marshal.PtrToStringUni(valuePtr);
        } finally {
            Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
        }
    }

    private bool SecureStringEqual(SecureString? secureString1, SecureString? secureString2)
    {
        if (secureString1 == null || secureString2 == null)
            return false;

        // Values of different lengths are rejected without unmarshalling either one.
        if (secureString1.Length != secureString2.Length)
            return false;

        var bstr1 = IntPtr.Zero;
        var bstr2 = IntPtr.Zero;
        try
        {
            bstr1 = Marshal.SecureStringToBSTR(secureString1);
            bstr2 = Marshal.SecureStringToBSTR(secureString2);
            var str1 = Marshal.PtrToStringBSTR(bstr1);
            var str2 = Marshal.PtrToStringBSTR(bstr2);
            return str1.Equals(str2);
        }
        finally
        {
            // Only buffers that were actually allocated are zeroed and freed, since the second
            // conversion does not run if the first one throws.
            if (bstr1 != IntPtr.Zero)
                Marshal.ZeroFreeBSTR(bstr1);
            if (bstr2 != IntPtr.Zero)
                Marshal.ZeroFreeBSTR(bstr2);
        }
    }
}
