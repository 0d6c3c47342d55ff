using System;
using System.Drawing;
using System.Windows.Forms;

namespace Mitero.Licensing.CurvesAndTurns
{
    /// <summary>
    /// Collects user data and a serial, then activates. The result is OK only when the stored
    /// licence code validates afterwards.
    /// </summary>
    internal class LicenseForm : Form
    {
        private readonly int _app;
        private readonly string _validationKey;
        private readonly string _demoKey;
        private readonly string _url;
        private readonly string _path;
        private readonly string _buyUrl;
        private readonly TextBox _name = new TextBox();
        private readonly TextBox _email = new TextBox();
        private readonly TextBox _company = new TextBox();
        private readonly TextBox _serial = new TextBox();

        public LicenseForm(int app, string validationKey, string demoKey, string url, string path, string buyUrl)
        {
            _app = app;
            _validationKey = validationKey;
            _demoKey = demoKey;
            _url = url;
            _path = path;
            _buyUrl = buyUrl;

            // The title is the product name, reached through the module's feature; Reporting gives
            // "Mitero Reporting".
            Text = Licenca.TranslateFeatureToProduct(Licenca.TranslateModuleToFeature(app));
            ClientSize = new Size(400, 170);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            // Each row is 30 px below the last. The label sits 3 px lower than its box so the
            // texts line up.
            AddField("Name", _name, 0);
            AddField("Email", _email, 1);
            AddField("Company", _company, 2);
            AddField("Serial", _serial, 3);
            // Three 110 px buttons at 10, 145 and 280 end at 390, inside the 400 px client width.
            AddButton("Activate", 10, OnActivate);
            AddButton("Buy", 145, (s, e) => _buyUrl.ProcessStartEx());
            AddButton("Close", 280, (s, e) => Close());
        }

        public void SetInfo(string name, string email, string company)
        {
            _name.Text = name;
            _email.Text = email;
            _company.Text = company;
        }

        public void SetSerial(string serial)
        {
            _serial.Text = serial;
        }

        private void OnActivate(object sender, EventArgs e)
        {
            // A new Worker per click reads the boxes as they are at that moment.
            var worker = new Worker(_validationKey, _demoKey, _url, _path, _app);
            worker.Name = _name.Text;
            worker.Email = _email.Text;
            worker.Company = _company.Text;
            worker.Serial = _serial.Text;
            // Shows the outcome in a message box. A refused activation leaves any existing licence
            // file untouched.
            worker.Activate(true);

            // This reads the file at the path, not the last answer. An earlier valid licence
            // therefore also gives OK.
            if (worker.IsLicenseValid())
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void AddField(string caption, TextBox box, int row)
        {
            Controls.Add(new Label { Text = caption, Location = new Point(10, 13 + row * 30), AutoSize = true });
            box.SetBounds(90, 10 + row * 30, 300, 20);
            Controls.Add(box);
        }

        private void AddButton(string caption, int left, EventHandler click)
        {
            var button = new Button { Text = caption, Location = new Point(left, 135), Width = 110 };
            button.Click += click;
            Controls.Add(button);
        }
    }
}
