/*
 * Builds a password dialog in code: a masked text box and an OK button whose DialogResult closes
 * the form with OK when it is shown with ShowDialog. Enter presses the button through
 * AcceptButton, and afterwards wachtwoord returns the text that was typed.
 */
using System;
using System.Windows.Forms;

namespace Valsavan_eConfiguration
{
   /// <summary>
   /// Asks for the database password; wachtwoord holds what was typed.
   /// </summary>
   public class PasswordForm : Form
   {
      private TextBox txtWachtwoord;
      private Button btnOK;

      public string wachtwoord
      {
         get { return txtWachtwoord.Text; }
      }

      public PasswordForm()
      {
         Text = "Wachtwoord";
         txtWachtwoord = new TextBox { PasswordChar = '*', Left = 12, Top = 12, Width = 200 };
         btnOK = new Button { Text = "OK", Left = 220, Top = 10, DialogResult = DialogResult.OK };
         ClientSize = new System.Drawing.Size(310, 45);
         Controls.Add(txtWachtwoord);
         Controls.Add(btnOK);
         AcceptButton = btnOK;
         StartPosition = FormStartPosition.CenterScreen;
      }
   }
}
