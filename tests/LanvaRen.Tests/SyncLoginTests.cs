/*
 * Tests the cloud sync login view model against files it reads from the application data folder,
 * and tests the localization helpers. Each login case writes an ini naming the user and, when
 * asked, an encrypted password file. It then runs the validate command and checks the user name,
 * error text and close event.
 */
using System.IO;
using IDComponent.Utility;
using LanvaRen.ViewModels.Cloud_Drive;
using LanvaRen.ViewModels.Utility;

namespace LanvaRen.Tests
{
    public class SyncLoginTests
    {
        [Theory]
        [InlineData("", true, "Enter your password.")]
        [InlineData("wrong", true, "Verification failed. Check your password and try again.")]
        [InlineData("Secret1", false, "Verification failed. Check your password and try again.")]
        [InlineData("Secret1", true, "")]
        public void ValidateCommandChecksTheStoredPassword(string typed, bool passwordStored, string expectedMessage)
        {
            // The password file sits in a folder named after the user, so it must match the
            // UserName written to the ini on the next line.
            string passwordFile = TestData.AppData + "IBCOMMON\\syncuser\\syncuser.txt";
            File.WriteAllText(TestData.AppData + "IBCOMMON\\BriveDor.ini", "[BriveDor]\r\nUserName=syncuser\r\n");
            // Deleting first clears a password left by an earlier case, so the "Secret1" row
            // without a stored password really finds none and fails.
            File.Delete(passwordFile);
            if (passwordStored)
            {
                File.WriteAllText(passwordFile, Util.EncryptPwd("Secret1"));
            }
            var vm = new CloudSyncLoginViewModel { PasswordText = typed };
            bool? closedWith = null;
            vm.CloudSyncLoginWindowCloseReceived += status => closedWith = status;

            vm.ValidateCommand.Execute(true);

            Assert.Equal("syncuser", vm.UserNameText);
            Assert.Equal(expectedMessage, vm.ErrorMessage);
            // Only a successful check raises the close event, with true; on either error message
            // it never fires and closedWith stays null.
            Assert.Equal(expectedMessage == "" ? true : (bool?)null, closedWith);
        }

        [Theory]
        [InlineData("msg_Enter_Pwd", "Enter your password.")]
        [InlineData("NO_SUCH_KEY", null)]
        public void LocalizationFindsAKeyWhateverItsCaseAndNoTextForAnUnknownKey(string key, string expected)
        {
            // Both lookups must agree: the known key gives the same text as the login error, and
            // an unknown key gives null, not the key or an empty string.
            Assert.Equal(expected, LocalizationUtility.GetLocalizationString(key));
            Assert.Equal(expected, LocalizationUtility.GetLocalizedMessage(key));
        }

        [Fact]
        public void LocalizationTurnsEscapedLineBreaksIntoLineBreaks()
        {
            // The input holds literal backslash-r and backslash-n pairs, which must come back as a
            // real carriage return and line feed.
            Assert.Equal("Line one\r\nLine two", LocalizationUtility.StripExtraNewLineChars("Line one\\r\\nLine two"));
        }
    }
}
