/*
 * Holds serial port settings, supplies the choice lists for each setting as ComboBoxBindableData,
 * and converts the settings to and from FastText, into a SerialPort and into a short caption. Each
 * property setter raises PropertyChanged only when the value really changes, so bound controls
 * stay in step without echoing events back. The field defaults and the fallbacks in FromFastText
 * are not the same: a fresh object starts at 300 baud, while loading from a FastText that has no
 * BaudRate gives 9600.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Collections.Generic;

namespace EvriRio.SerialPrinters {

	public class SerialPortConfiguration : INotifyPropertyChanged {
		private string portName = string.Empty;
		private int baudRate = 300;
		private Parity parity = Parity.None;
		private int dataBits = 8;
		private StopBits stopBits = StopBits.One;
		private Handshake handshake = Handshake.None;

		public static List<ComboBoxBindableData> GetPortNameOptions() {
			// Lists only the ports present on this machine at the time of the call; the list is
			// empty when there are none.
			string[] ports = SerialPort.GetPortNames();
			List<ComboBoxBindableData> options = new List<ComboBoxBindableData>();
			foreach (string port in ports)
				options.Add(new ComboBoxBindableData(port));
			return options;
		}

		public static List<ComboBoxBindableData> GetBaudRateOptions() {
			return new List<ComboBoxBindableData> {
				new ComboBoxBindableData(  300),
				new ComboBoxBindableData(  600),
				new ComboBoxBindableData( 1200),
				new ComboBoxBindableData( 2400),
				new ComboBoxBindableData( 4800),
				new ComboBoxBindableData( 9600),
				new ComboBoxBindableData(14400),
				new ComboBoxBindableData(19200),
				new ComboBoxBindableData(38400),
				new ComboBoxBindableData(57600),
				new ComboBoxBindableData(115200)
			};
		}

		public static List<ComboBoxBindableData> GetParityOptions() {
			List<ComboBoxBindableData> options = new List<ComboBoxBindableData>();
			foreach (Parity par in Enum.GetValues(typeof(Parity)))
				options.Add(new ComboBoxBindableData(par));
			return options;
		}

		public static List<ComboBoxBindableData> GetDataBitsOptions() {
			return new List<ComboBoxBindableData> {
				new ComboBoxBindableData(7),
				new ComboBoxBindableData(8)
			};
		}

		public static List<ComboBoxBindableData> GetStopBitsOptions() {
			List<ComboBoxBindableData> options = new List<ComboBoxBindableData>();
			foreach (StopBits sop in Enum.GetValues(typeof(StopBits)))
				if (sop != StopBits.None)
					options.Add(new ComboBoxBindableData(sop));
			return options;
		}

		public static List<ComboBoxBindableData> GetHandshakeOptions() {
			List<ComboBoxBindableData> options = new List<ComboBoxBindableData>();
			foreach (Handshake hsh in Enum.GetValues(typeof(Handshake)))
				options.Add(new ComboBoxBindableData(hsh));
			return options;
		}

		// data binding in memory
		public string PortName {
			get {
				return portName;
			}
			set {
				// Equal values are ignored, so a binding that writes back the same value raises no
				// event; the other setters follow the same rule.
				if (value != portName) {
					portName = value;
					onPropertyChanged("PortName");
				}
			}
		}

		public int BaudRate {
			get {
				return baudRate;
			}
			set {
				if (value != baudRate) {
					baudRate = value;
					onPropertyChanged("BaudRate");
				}
			}
		}

		public Parity Parity {
			get {
				return parity;
			}
			set {
				if (value != parity) {
					parity = value;
					onPropertyChanged("Parity");
				}
			}
		}

		public int DataBits {
			get {
				return dataBits;
			}
			set {
				if (value != dataBits) {
					dataBits = value;
					onPropertyChanged("DataBits");
				}
			}
		}

		public StopBits StopBits {
			get {
				return stopBits;
			}
			set {
				if (value != stopBits) {
					stopBits = value;
					onPropertyChanged("StopBits");
				}
			}
		}

		public Handshake Handshake {
			get {
				return handshake;
			}
			set {
				if (value != handshake) {
					handshake = value;
					onPropertyChanged("Handshake");
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected void onPropertyChanged(string propertyName) {
			if (PropertyChanged != null) {
				PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		// conversion to and from FastText
		public FastText ToFastText() {
			FastText ft = new FastText();

			ft.Set("PortName", PortName);
			ft.Set("BaudRate", BaudRate);
			// Enums are stored by name, for example Parity.Even as Even, and FromFastText reads
			// them back through their type.
			ft.Set("Parity", Parity.ToString());
			ft.Set("DataBits", DataBits);
			ft.Set("StopBits", StopBits.ToString());
			ft.Set("Handshake", Handshake.ToString());

			return ft;
		}

		public void FromFastText(FastText ft) {
			// Each property is set through its setter, so listeners get one PropertyChanged for
			// every loaded value that differs from the current one.
			PortName = ft.Get("PortName", string.Empty);
			BaudRate = ft.Get("BaudRate", 9600);
			Parity = (Parity)ft.Get("Parity", typeof(Parity), Parity.None);
			DataBits = ft.Get("DataBits", 8);
			StopBits = (StopBits)ft.Get("StopBits", typeof(StopBits), StopBits.One);
			Handshake = (Handshake)ft.Get("Handshake", typeof(Handshake), Handshake.None);
		}

		public SerialPort CreateSerialPort() {
			// The port is created but not opened; the caller opens and disposes it.
			SerialPort serialPort = new SerialPort(PortName, BaudRate, Parity, DataBits, StopBits);
			serialPort.Handshake = Handshake;
			return serialPort;
		}

		public string GetFriendlyCaption() {
			string caption = string.Empty;
			// An empty port name and a zero baud rate are left out; a typical result is COM1,
			// 9600, 8, N, 1, None.
			if (PortName.Length > 0)
				caption += PortName + ", ";
			if (BaudRate != 0)
				caption += BaudRate.ToString() + ", ";
			caption += DataBits.ToString() + ", ";
			switch (Parity) {
				case Parity.None: caption += "N, "; break; 
				case Parity.Even: caption += "E, "; break;
				case Parity.Odd: caption += "O, "; break;
				case Parity.Mark: caption += "M, "; break;
				case Parity.Space: caption += "S, "; break;
			}
			switch (StopBits) {
				case StopBits.None: caption += "0, "; break;
				case StopBits.One: caption += "1, "; break;
				case StopBits.OnePointFive: caption += "1.5, "; break;
				case StopBits.Two: caption += "2, "; break;
			}
			switch (Handshake) {
				case Handshake.None: caption += "None"; break;
				case Handshake.RequestToSend: caption += "RTS"; break;
				case Handshake.RequestToSendXOnXOff: caption += "RTS+Xon/Xoff"; break;
				case Handshake.XOnXOff: caption += "Xon/Xoff"; break;
			}
			return caption;
		}
	}

}
