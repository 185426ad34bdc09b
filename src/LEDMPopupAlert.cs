/*
 * The base popup for one alert. Its constructor lays out a scrolling, top-down panel of labels and
 * pictures above a button docked at the bottom. Derived popups add their own controls to the same
 * panel and give the button its text and click handler. The popup reports back through
 * PopupCallBackEvent with itself as sender. Closing it sets the state to Close and raises the
 * event, so a listener sees Close at most once per popup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Com.HP.App.HPToolkit;
using Com.HP.App.HPToolkit.HPDevice;
using Com.HP.HPXML;

namespace Com.HP.App.Alerts
{
    /// <summary>
    /// A popup for one alert: the printer's names, the severity icon, the alert's texts and the
    /// printer picture, then what the kind of popup adds, and one button. Closed, it reports the
    /// state Close once, unless the state was set to Close already.
    /// </summary>
    public class LEDMPopupAlert : Form
    {
        protected readonly FlowLayoutPanel _content = new FlowLayoutPanel();
        protected readonly Button _button = new Button();
        protected readonly StringFactory _strings;

        public event PopupCallBackHandler PopupCallBackEvent;

        public LEDMPopupAlert(AlertInfo info, Image picture, Image icon, Device device, SuppliesStatusArrayProcessor ssap)
        {
            SuppliesStatus = ssap;
            _strings = ((ViewProcessor)device["ViewProcessor"]).StringFactory;
            Text = info.FriendlyName;
            Size = new Size(460, 340);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            _content.Dock = DockStyle.Fill;
            _content.FlowDirection = FlowDirection.TopDown;
            _content.WrapContents = false;
            _content.AutoScroll = true;
            _button.Dock = DockStyle.Bottom;
            Controls.Add(_content);
            Controls.Add(_button);
            AcceptButton = _button;

            AddText(info.FriendlyName + " (" + info.DevModel + ")");
            AddPicture(icon);
            // AddText returns the label, so the short description can be made bold with a font
            // built from the form's own.
            AddText(info.ShortDescription).Font = new Font(Font, FontStyle.Bold);
            AddText(info.LongDescription);
            AddPicture(picture);
        }

        public AlertState AlertCallbackState { get; set; }

        public SuppliesStatusArrayProcessor SuppliesStatus { get; private set; }

        /// <summary>The hours of snooze chosen, or -1 for none.</summary>
        public virtual int SnoozeDelayTime()
        {
            // The base popup offers no snooze, so its owner always reads "none".
            return -1;
        }

        protected void RaisePopupCallBack()
        {
            if (PopupCallBackEvent != null)
            {
                PopupCallBackEvent(this, EventArgs.Empty);
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            base.OnFormClosed(e);
            // A popup whose state is already Close closes silently, which keeps the Close callback
            // from being raised a second time.
            if (AlertCallbackState != AlertState.Close)
            {
                AlertCallbackState = AlertState.Close;
                RaisePopupCallBack();
            }
        }

        protected Label AddText(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            // Width is capped at 420 with no height limit, so long texts wrap inside the 460-wide
            // window instead of widening the panel.
            label.MaximumSize = new Size(420, 0);
            _content.Controls.Add(label);
            return label;
        }

        private void AddPicture(Image image)
        {
            // A null image adds nothing, so a missing picture or icon leaves no empty box.
            if (image != null)
            {
                PictureBox box = new PictureBox();
                box.Image = image;
                box.SizeMode = PictureBoxSizeMode.AutoSize;
                _content.Controls.Add(box);
            }
        }
    }
}
