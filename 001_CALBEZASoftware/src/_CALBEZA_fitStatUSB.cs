using System;
using System.IO.Ports;

namespace _CALBEZA_Software
{
    /// <summary>
    /// The fit-statUSB indicator LED on a serial port. Commands are text ending in LF: "#RRGGBB"
    /// sets a colour ("#000000" is off), "B#RRGGBB-tttt#RRGGBB-tttt" blinks a sequence. When the
    /// port cannot be opened, the reason is logged and the later calls do nothing.
    /// </summary>
    public class _CALBEZA_fitStatUSB
    {
        private SerialPort _Port;

        public void Initialize(string portName, int baudRate, Parity parity, int dataBits, StopBits stopBits)
        {
            try
            {
                _Port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
                _Port.NewLine = "\n";
                _Port.Open();
            }
            catch (Exception ex)
            {
                _Port = null;
                new _CALBEZA().Log(_CALBEZA.AppCode.NotificationAssistant, _CALBEZA.EventCode.Exception, Environment.UserName, "fit-statUSB " + portName + ": " + ex.Message);
            }
        }

        public void Send(string command)
        {
            if (_Port != null)
            {
                _Port.WriteLine(command);
            }
        }

        public void TurnOff()
        {
            Send("#000000");
        }
    }
}
