/*
 * Reads force from a serial charge amplifier at 115200 baud through the IcamSocket request-reply
 * base. GetResponse turns a missing reply into an error, and the other methods build on it.
 * ExecuteCommand expects the reply "0" and retries once. RequestForce parses the measured value in
 * up to three attempts and can average several readings. RequestPeak parses the second field of
 * its reply.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Xml.Serialization;
using Selvinex.Common;

namespace Selvinex.IO
{
	public class ForceSensor : IcamSocket
	{
		#region Öffentliche Felder

		public string Name { get; private set; }

		#endregion

		#region Öffentliche Methoden

		/// <summary>
		/// Verbindet sich über ein 'ComportConnection' mit einem Kistler Ladungsmeter.
		/// </summary>
		/// <param name="com">Comport Nummer.</param>
		public ForceSensor (byte com) : base(new GenericSerial (com, SerialPortBaudRate.Baud115200))
		{
			// Display name only, e.g. com 3 gives "COM3".
			Name = "COM" + com.ToString();
		}

		///<inheritdoc/>
		public override string ToString ()
		{
			return Name;
		}

		/// <summary>
		/// Sendet einen Befehl an den Verstärker und empfängt dessen Antwort.
		/// </summary>
		/// <param name="request">Übermittelbarer Befehl.</param>
		/// <returns>Antwort auf den Befehl.</returns>
		public string GetResponse(string request)
		{
			// A false result from Query becomes an error whose message names the channel and the
			// command, and whose second text asks to check that the device is switched on.
			if (!Query(request, out string response))
				throw new ErrorInfo(Localizer.GetString(TEXT_NO_RESPONSE_TO_COMMAND, Port.Channel, request),
					Localizer.GetString(TEXT_CHECK_FOR_SWITCH_ON, Port.Channel));
			return response;
		}
		private static readonly LocalizerText TEXT_NO_RESPONSE_TO_COMMAND = ("The Kistler charge amplifier at port {0} does not respond to the command '{1}'!", "Der Kistler Ladungsmeter am Port {0} antwortet auf den Befehl '{1}' nicht!");
		private static readonly LocalizerText TEXT_CHECK_FOR_SWITCH_ON = ("Please check whether the Kistler charge amplifier at port {0} is switched on", "Bitte überprüfen, ob der Kistler Ladungsmeter am Port {0} eingeschaltet ist");

		/// <summary>
		/// Führt einen Ladungsmeter-Befehl zum Lesen oder Ändern aus.
		/// </summary>
		/// <param name="command">Übermittelbarer Befehl.</param>
		public void ExecuteCommand (string command)
		{
			// Any reply other than "0" is retried once after 100 ms; a second reply other than "0"
			// throws and reports that reply.
			if (GetResponse(command) != "0")
			{
				Thread.Sleep(100);
				string response;
				if ((response = GetResponse(command)) != "0")
					throw new ErrorInfo(Localizer.GetString(TEXT_INCORRECT_RESPONSE_WITH, Port.Channel, response),
						Localizer.GetString(TEXT_INVALID_RESPONSE_AFTER_COMMAND, command));
			}
		}
		private static readonly LocalizerText TEXT_INCORRECT_RESPONSE_WITH = ("The Kistler charge amplifier at port {0} responses incorrectly with '{1}'!", "Der Kistler Ladungsmeter am Port {0} antwortet fehlerhaft mit '{1}'!");
		private static readonly LocalizerText TEXT_INVALID_RESPONSE_AFTER_COMMAND = ("An invalid response was triggered after the command '{0}'", "Eine ungültige Antwort ist nach dem Befehl '{0}' ausgelöst");

		/// <summary>
		/// Frage nach dem Neuwert vom Ladungsmeter ab.
		/// </summary>
		/// <returns>Aktuell gemessene Kraft.</returns>
		public double RequestForce ()
		{
			string response = null;
			const string command = "72";
			for (byte counter = 3; counter > 0; counter--) // Wertanfrage, Wertrückgabe(im Falle einer Exponentialzahl jedoch Errorstring) oder nach drei Fehlversuchen zur Fehlerbehandlung weiter.
			{
				// The reply is cut at the first 'N' and ".." is turned into "0.". For example,
				// "..25N" becomes "0.25", parsed with the dot as decimal separator in any culture.
				if (double.TryParse((response = GetResponse(command)).Split('N')[0].Replace("..", "0."), NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
					return result;
				// response keeps the last reply so that the error after the third failure can show
				// it.
				Thread.Sleep(10);
			}
			throw new ErrorInfo(Localizer.GetString(TEXT_INCORRECT_RESPONSE_WITH, Port.Channel, response),
				Localizer.GetString(TEXT_RESPONSE_NOT_EXPOTENTIAL_NUMBER, command));
		}
		private static readonly LocalizerText TEXT_RESPONSE_NOT_EXPOTENTIAL_NUMBER = ("The response to the command '{0}' is not an exponential number", "Die Antwort auf den Befehl '{0}' ist keine Exponentialzahl");

		/// <summary>
		/// Frage nach dem Neuwert vom Ladungsmeter ab.
		/// </summary>
		/// <returns>Aktuell gemessene Kraft.</returns>
		public double RequestForce (byte count)
		{
			// Each reading waits 10 ms and runs the full three-attempt request; a count of 0
			// leaves the list empty, and Average then throws InvalidOperationException.
			var force = new System.Collections.Generic.List<double>();
			// Mittelwert aus gemittelten Messwerten und den Driftneigungen der Kraftsensoren bilden.
			for (byte c = 0; c < count; c++)
			{
				Thread.Sleep(10);
				force.Add(RequestForce());
			}
			return force.Average();
		}

		/// <summary>
		/// Frage die Spitzenkraft vom Ladungsmeter ab.
		/// </summary>
		/// <returns>Größte gemessene Kraft.</returns>
		public double RequestPeak ()
		{
			string response;
			const string command = "69";
			// Splits on 'N' and ',' with empty entries removed and takes the second segment. For
			// example, "1,..5N" gives "1" and "..5", and the second becomes "0.5".
			var segments = (response = GetResponse(command)).Split(new char [] {'N', ','}, StringSplitOptions.RemoveEmptyEntries);
			if (segments.Length < 2)
				throw new ErrorInfo(Localizer.GetString(TEXT_INCORRECT_RESPONSE_WITH, Port.Channel, response),
					Localizer.GetString(TEXT_INVALID_RESPONSE_AFTER_COMMAND, command));
			// Same conversion as in RequestForce, but a failed parse throws at once without a
			// retry.
			if (!double.TryParse(segments[1].Replace("..", "0."), NumberStyles.Float, CultureInfo.InvariantCulture, out double result))
				throw new ErrorInfo(Localizer.GetString(TEXT_INCORRECT_RESPONSE_WITH, Port.Channel, response),
					Localizer.GetString(TEXT_RESPONSE_NOT_EXPOTENTIAL_NUMBER, command));
			return result;
		}

		#endregion
	}
}
