using System.Drawing;
using System.Windows.Forms;

namespace Mitero.Licensing.CurvesAndTurns
{
    /// <summary>
    /// Trial reminder. The caller reads DialogResult: Yes means do not remind again, No means
    /// remind later.
    /// </summary>
    internal class LicenseWillExpire : Form
    {
        private readonly Label _message = new Label();
        private readonly LinkLabel _buy = new LinkLabel();
        private string _buyUrl;

        public LicenseWillExpire()
        {
            ClientSize = new Size(400, 130);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            _message.SetBounds(10, 10, 380, 45);
            _buy.SetBounds(10, 60, 380, 20);
            _buy.Text = "Buy a licence";
            _buy.LinkClicked += (s, e) => _buyUrl.ProcessStartEx();
            Controls.Add(_message);
            Controls.Add(_buy);
            // A button's DialogResult closes a modal form and returns that value.
            Controls.Add(new Button { Text = "Don't remind me again", DialogResult = DialogResult.Yes, Location = new Point(10, 95), Width = 185 });
            Controls.Add(new Button { Text = "Remind me later", DialogResult = DialogResult.No, Location = new Point(205, 95), Width = 185 });
        }

        public void SetData(string product, string buyUrl, int days, int served)
        {
            _buyUrl = buyUrl;
            Text = product;
            // With served 9 and days 5, the text reads "for 9 days. It ends in 5 days."
            _message.Text = string.Format("You have used the trial of {0} for {1} days. It ends in {2} days.", product, served, days);
        }
    }
}
