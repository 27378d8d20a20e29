using System;
using System.Drawing;
using System.Threading;
using HidSharp;

namespace _CALBEZA_Software
{
    /// <summary>
    /// The BlinkStick indicator LED, a USB HID device (vendor 0x20A0, product 0x41E5) whose colour
    /// is set by feature report 1 = [1, R, G, B]. Enable throws when no device is attached; the
    /// other calls then do nothing.
    /// </summary>
    public class _CALBEZA_BlinkStick
    {
        private HidStream _Stream;

        public void Enable(bool enable)
        {
            if (_Stream != null)
            {
                _Stream.Dispose();
                _Stream = null;
            }
            if (enable)
            {
                HidDevice device = DeviceList.Local.GetHidDeviceOrNull(0x20A0, 0x41E5);
                if (device == null)
                {
                    throw new Exception("No BlinkStick device found.");
                }
                _Stream = device.Open();
            }
        }

        /// <summary>
        /// Each of the repeats fades the colour up and back down in steps, over duration ms.
        /// </summary>
        public void Pulse(string colour, int repeats, int duration, int steps)
        {
            Color c = ColorTranslator.FromHtml(colour);
            for (int r = 0; r < repeats && _Stream != null; r++)
            {
                for (int i = 0; i <= 2 * steps; i++)
                {
                    int level = steps - Math.Abs(steps - i);
                    SetRgb(c.R * level / steps, c.G * level / steps, c.B * level / steps);
                    Thread.Sleep(duration / (2 * steps));
                }
            }
        }

        public void SetColour(string colour)
        {
            Color c = ColorTranslator.FromHtml(colour);
            SetRgb(c.R, c.G, c.B);
        }

        public void TurnOff()
        {
            SetRgb(0, 0, 0);
        }

        private void SetRgb(int red, int green, int blue)
        {
            if (_Stream != null)
            {
                _Stream.SetFeature(new byte[] { 1, (byte)red, (byte)green, (byte)blue });
            }
        }
    }
}
