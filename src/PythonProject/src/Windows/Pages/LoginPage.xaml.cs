/*
 * Login screen: it validates the address, port, username and password fields, then connects and
 * logs in on a worker thread and, on success, navigates to EvaluatorPage. Connection and
 * credential failures come back as LoginStatus values, which the click handler turns into
 * CannotConnectToTransmitter or FailedLogin, so one catch block per case shows the message and
 * clears the matching fields. The password lives in two controls, a masked box and a plain text
 * box, kept in sync by the visibility toggle and the change handler, and GetPassword reads
 * whichever one is visible.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;

using sheep.src.Windows.Controls;
using sheep.src.Exceptions;

namespace sheep.src.Windows.Pages
{
    /// <summary>
    /// Interaction logic for LoginPage.xaml
    /// </summary>
    public partial class LoginPage : Page
    {
        /// <summary>
        /// True while the plain text box is shown; TogglePasswordVisibility flips it after swapping
        /// the boxes.
        /// </summary>
        private bool isPasswordVisible = false;

        public LoginPage()
        {
            InitializeComponent();
        }

        private void LoginPage_Unloaded(object sender, RoutedEventArgs e)
        {
            // Drops the eye icon when the page is unloaded.
            this.togglePasswordButtonImage.Source = null;
        }

        /// <summary>
        /// Swaps to the plain text box and focuses it; unlike the toggle button, this does not copy
        /// text between the boxes.
        /// </summary>
        private void ShowPasswordCharsCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.txtPassword.Visibility = Visibility.Hidden;
            this.txtShowPassword.Visibility = Visibility.Visible;
            this.txtShowPassword.Focus();
        }

        private void ShowPasswordCharsCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.txtPassword.Visibility = Visibility.Visible;
            this.txtShowPassword.Visibility = Visibility.Hidden;
            this.txtPassword.Focus();
        }

        private void TogglePasswordVisibility(object sender, RoutedEventArgs e)
        {
            if (isPasswordVisible)
            {
                // Passwords is currently showing. Mask it.
                this.txtShowPassword.Visibility = Visibility.Hidden;
                this.txtPassword.Visibility = Visibility.Visible;
                // Copies the text back so edits made in the plain box are kept in the masked box.
                this.txtPassword.Password = this.txtShowPassword.Text;
                this.togglePasswordButtonImage.Source = "SystemHealthEligibilityEvaluationProgram;component/images/eye-solid.svg";
            }
            else
            {
                // Password is currently masked. Show it.
                this.txtShowPassword.Visibility = Visibility.Visible;
                this.txtPassword.Visibility = Visibility.Hidden;
                this.txtShowPassword.Text = this.txtPassword.Password;
                this.togglePasswordButtonImage.Source = "SystemHealthEligibilityEvaluationProgram;component/images/eye-slash-solid.svg";
            }
            this.isPasswordVisible = !this.isPasswordVisible;
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // While masked, every change is mirrored into the plain box, so revealing it shows the
            // current password.
            if (!this.isPasswordVisible)
            {
                this.txtShowPassword.Text = this.txtPassword.Password;
            }
        }

        private enum LoginStatus
        {
            Success, //establish connection and succesfully logged in
            CannotConnectToTransmitter, //could not
            LoginFailed //connected but incorrect username or password
        }

        /// <summary>
        /// Called from a worker thread; connecting and logging in are separate steps so that their
        /// failures map to different statuses.
        /// </summary>
        private LoginStatus Login(string ipAddress, int portValue, string username, string password)
        { 
            try
            {
                Application.Connect(ipAddress, portValue);
            }
            catch (Exception e)
            {
                // Any exception from Connect, of any type, is reported as a connection failure,
                // and Login is not attempted.
                return LoginStatus.CannotConnectToTransmitter; //unsure if this is handling exceptions properly
            }


            try
            {
                bool success = Application.Login(username, password);
                if (success == true)
                { 
                    return LoginStatus.Success;
                }
                else 
                {
                    return LoginStatus.LoginFailed;
                }
            }
            catch (Exception e)
            {
                // An exception during Login counts the same as a false result.
                return LoginStatus.LoginFailed;
            }


        }

        private bool EvaluateFields()
        {
            // Ends false if any field fails; each field is checked on its own, so every error
            // label is updated in one pass.
            bool valid = true;

            //check if empty
            if (String.IsNullOrWhiteSpace(this.txtIpAddress.Text) 
                && String.IsNullOrWhiteSpace(this.txtPort.Text)
                && String.IsNullOrWhiteSpace(this.txtUsername.Text))
            {
                // This shortcut fires only when the IP address, port and username are all blank,
                // and it leaves the per-field labels unchanged.
                MessageBox.Show("All fields must be filled out to Login.", "Login Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                valid = false;
                return valid; //return here, dont need to walk through field by field validation
            }

            //evaluate ipAddress
            if (String.IsNullOrWhiteSpace(this.txtIpAddress.Text))
            {
                txtIpAddressError.Content = "Value required";
                valid = false;
            }
            else if (!LoginValidation.EvaluateIpAddress(this.txtIpAddress.Text))
            {
                txtIpAddressError.Content = "Enter valid IP address in format \"###.###.###.###\"";
                valid = false;
            }
            else
            {
                txtIpAddressError.Content = "";
            }

            //evaluate port
            if (String.IsNullOrWhiteSpace(this.txtPort.Text))
            {
                txtPortError.Content = "Value required";
                valid = false;
            }
            else
            {
                int result;
                // Text that is not an integer, such as "80a", fails here; "70000" parses but then
                // fails the range check.
                if (!int.TryParse(this.txtPort.Text, out result)){
                    txtPortError.Content = "Enter valid integer between 1-65535";
                    valid = false;
                } else if (!LoginValidation.EvaluatePort(int.Parse(this.txtPort.Text))) {
                    txtPortError.Content = "Enter valid port between 1-65535";
                    valid = false;
                }
                else
                {
                    txtPortError.Content = "";
                }
            }

            //evaluate username
            if (String.IsNullOrWhiteSpace(this.txtUsername.Text))
            {
                txtUsernameError.Content = "Value required";
                valid = false;
            }
            else if (!LoginValidation.EvaluateUsername(this.txtUsername.Text))
            {
                txtUsernameError.Content = "Username cannot exceed 65535 characters.";
                valid = false;
            }
            else
            {
                txtUsernameError.Content = "";
            }

            //evaluate password
            if (!LoginValidation.EvaluatePassword(GetPassword()))
            {
                // Only an overlong password reaches this line; an empty one passes, and the length
                // is measured after GetPassword trims it.
                txtPasswordError.Content = "Password cannot exceed 65535 characters.";
                valid = false;
            }
            else
            {
                txtPasswordError.Content = "";
            }

            return valid;
        }

        /// <summary>
        /// Reads whichever box is visible and trims surrounding whitespace, so leading or trailing
        /// spaces never reach Login.
        /// </summary>
        private string GetPassword()
        {
            if (txtShowPassword.Visibility == Visibility.Visible) 
                return txtShowPassword.Text.Trim();
            return txtPassword.Password.Trim();
        }

        private async void ButtonLogin_Click(object sender, RoutedEventArgs e)
        {
            // Stays disabled for the whole attempt and is re-enabled on every path that completes,
            // success included.
            btnLogin.IsEnabled = false;

            if (!EvaluateFields()) //failed input validation?
            {
                btnLogin.IsEnabled = true;
                return;
            }

            try
            {
                string ipAddress = this.txtIpAddress.Text.Trim();
                // Parsing is safe here because EvaluateFields already required an integer.
                int portValue = int.Parse(this.txtPort.Text);
                string username = this.txtUsername.Text.Trim();
                string password = GetPassword();


                // Run off the UI thread so a slow connect does not freeze the window; the field
                // values are read first because WPF controls belong to the UI thread.
                LoginStatus status = await Task.Run(() => { return Login(ipAddress, portValue, username, password); }); //status result

                if (status == LoginStatus.Success)
                {
                    Uri page = new Uri("src/Windows/Pages/EvaluatorPage.xaml", UriKind.Relative);
                    NavigationService.Navigate(page);
                }

                // Failure statuses are thrown as typed exceptions so the catch blocks below handle
                // the message and clear the fields.
                if (status == LoginStatus.CannotConnectToTransmitter)
                {
                    throw new CannotConnectToTransmitter("Connection failed at " + ipAddress + ":" + portValue);
                }
                else if (status == LoginStatus.LoginFailed)
                {
                    throw new FailedLogin("Login failed. Incorrect username or password");
                }

            }
            catch (CannotConnectToTransmitter)
            {
                MessageBox.Show("Unable to reach system/transmitter. Try again.", "Connection Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                // Only the connection fields are cleared; the credentials stay for the next
                // attempt.
                this.txtIpAddress.Clear();
                this.txtPort.Clear();
            }
            catch (FailedLogin)
            {
                MessageBox.Show("Login failed. Incorrect username or password. Try again.", "Login Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                this.txtUsername.Clear();
                this.txtPassword.Clear();
            }
            catch (Exception exp)
            {
                // Any other exception, for example from navigation, shows the exception text and
                // clears every field.
                MessageBox.Show("Login failed: " + exp, "Error", MessageBoxButton.OK, MessageBoxImage.Stop);
                this.txtUsername.Clear();
                this.txtPassword.Clear();
                this.txtIpAddress.Clear();
                this.txtPort.Clear();
            }
            btnLogin.IsEnabled = true;
        }
    }
}
