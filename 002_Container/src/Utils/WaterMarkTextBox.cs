using System;
using System.Drawing;
using System.Windows.Forms;

namespace Utils
{
    /// <summary>
    /// A TextBox that shows WaterMarkText in WaterMarkColor while it is empty and unfocused; Text
    /// gives back only what the user typed.
    /// </summary>
    public class WaterMarkTextBox : TextBox
    {
        private bool waterMarkShown = false;
        private string waterMarkText = string.Empty;
        private Color waterMarkColor = Color.Gray;
        /// <summary>
        /// ForeColor is saved when the watermark appears and put back when it goes, so a ForeColor
        /// set while the watermark shows is lost on hide.
        /// </summary>
        private Color textColor;

        public string WaterMarkText
        {
            get
            {
                return this.waterMarkText;
            }
            set
            {
                // The old watermark is hidden first so it is never taken for typed text, then
                // shown again with the new value.
                this.HideWaterMark();
                this.waterMarkText = value ?? string.Empty;
                this.ShowWaterMark();
            }
        }

        public Color WaterMarkColor
        {
            get
            {
                return this.waterMarkColor;
            }
            set
            {
                this.HideWaterMark();
                this.waterMarkColor = value;
                this.ShowWaterMark();
            }
        }

        public override string Text
        {
            get
            {
                // While the watermark shows, base.Text holds it, so callers get an empty string.
                return this.waterMarkShown ? string.Empty : base.Text;
            }
            set
            {
                this.HideWaterMark();
                base.Text = value;
                // Setting an empty Text on an unfocused box brings the watermark back.
                this.ShowWaterMark();
            }
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The watermark is removed before base.OnGotFocus, so GotFocus handlers already see
            // the empty box.
            this.HideWaterMark();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            this.ShowWaterMark();
        }

        private void ShowWaterMark()
        {
            if (!this.waterMarkShown && !this.Focused && base.Text.Length == 0 && this.waterMarkText.Length > 0)
            {
                this.waterMarkShown = true;
                this.textColor = this.ForeColor;
                this.ForeColor = this.waterMarkColor;
                base.Text = this.waterMarkText;
            }
        }

        private void HideWaterMark()
        {
            if (this.waterMarkShown)
            {
                this.waterMarkShown = false;
                base.Text = string.Empty;
                this.ForeColor = this.textColor;
            }
        }
    }
}
