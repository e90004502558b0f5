/*
 * Collects the app's shared helpers for one page: on-screen feedback and device actions, text,
 * date and document-number formatting and checks, JSON and GZip/Base64 conversion, HTTP calls and
 * SQL text building. Each instance keeps the page, one JsonSerializer reused by ToJson and
 * FromJson, and an error slot. HttpPost and DescomprimirString fill that slot and getMensagemErro
 * returns and clears it, so callers read it right after a network call. Server data flows from
 * JSON arrays through AlimentaDataTable into typed rows of an ERPDataTable, with the column list
 * in TGrupoCampos driving both column creation and value conversion. Outgoing SQL goes through
 * CompatBanco, which first lets VerificaTabelaPreco swap item price columns for price-table
 * lookups and then, for SQL Server only, rewrites the text by plain search and replace;
 * ConverteValor and the date helpers produce the literals for each TTipoBanco.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

using Android.Widget;
using Xamarin.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ICSharpCode.SharpZipLib.GZip;
using Plugin.Vibrate;
using Plugin.Vibrate.Abstractions;

namespace Componentes
{

	public class Utils
	{
		/// <summary>
		/// Page this instance acts for; IsFinishing and CalculaAlturaAjustada read it, so it must
		/// be set before either is called.
		/// </summary>
		public ExtendedContentPage page;
		/// <summary>
		/// One serializer shared by ToJson and FromJson; each call sets its handling options again,
		/// and an option set by one call, such as DateTimeZoneHandling from ToJson, stays in force
		/// for a later FromJson.
		/// </summary>
		JsonSerializer json;
		/// <summary>
		/// Base address that InternetAtiva appends its probe path to.
		/// </summary>
		public string UrlBase = "https://ws.servidor.example/agenda/";

		/// <summary>
		/// Pending error message: HttpPost and DescomprimirString write it, getMensagemErro returns
		/// and empties it, and an empty string means nothing is pending.
		/// </summary>
		private string lcMensagemErro = "";
		/// <summary>
		/// DataPSql and CompatBanco take the database kind as a parameter whose name hides this
		/// field.
		/// </summary>
		public TTipoBanco BancoDados = TTipoBanco.FIREBIRD;

		/// <summary>
		/// Keeps the page and creates the shared serializer; nothing else is prepared, so the
		/// network and SQL helpers can be used right away.
		/// </summary>
		public Utils(ExtendedContentPage _page)
		{
			page = _page;
			json = new JsonSerializer();
		}

		/// <summary>
		/// PushAsync is not awaited, so this returns before the confirmation page is on screen;
		/// callers should not assume it is visible yet.
		/// </summary>
		public void MensagemConfirmacao(string mensagem, bool animated)
		{
			actTelaConfirmacao tela = new actTelaConfirmacao(mensagem);

			Application.Current.MainPage.Navigation.PushAsync(tela, animated);


		}

		public bool IsFinishing()
		{
			return page.IsFinishing;
		}

		/// <summary>
		/// Uses the Android application context rather than the page, so the toast can be shown
		/// from any screen; duracaoRapida picks ToastLength.Short, otherwise Long is used.
		/// </summary>
		public void MensagemToast(string mensagem, bool duracaoRapida)
		{
			ToastLength duracao = ToastLength.Long;

			if (duracaoRapida)
			{
				duracao = ToastLength.Short;
			}

			Toast.MakeText(Android.App.Application.Context, mensagem, duracao).Show();
		}

		/// <summary>
		/// Vibrates for ms milliseconds through the Plugin.Vibrate cross-platform instance.
		/// </summary>
		public void Vibrar(int ms)
		{
			IVibrate vibrate = CrossVibrate.Current;
			vibrate.Vibration(TimeSpan.FromMilliseconds(ms));
		}

		public void CopiaAreaTransferencia(string texto)
		{

		}

		/// <summary>
		/// DisplayAlert is not awaited, so the method returns while the alert is still open.
		/// </summary>
		public void MensagemAviso(string mensagem)
		{

			Application.Current.MainPage.DisplayAlert("Aviso", mensagem, "OK");
		}

		/// <summary>
		/// Read-and-clear: returns the pending error and empties the slot, so a second call right
		/// after returns an empty string. InternetAtiva relies on this to discard a stale message
		/// before probing.
		/// </summary>
		public string getMensagemErro()
		{
			string texto = lcMensagemErro;
			lcMensagemErro = "";

			return texto;
		}

		/// <summary>
		/// Probes the server with an empty POST and reports reachability from the error slot rather
		/// than from the response body. The call blocks the caller: HttpPost tries up to three
		/// times, each attempt may wait for its 20-second timeout, and every failure adds a
		/// 1.5-second pause.
		/// </summary>
		public bool InternetAtiva()
		{
			var IpAtivo = true;
			try
			{
				// Discards any earlier error so that only a failure of this probe can leave the
				// slot non-empty below.
				getMensagemErro();
				HttpPost(UrlBase + "/comandos/retornadados.ashx", "");
				// An empty slot means some attempt got a response, since HttpPost sets the slot
				// only when an attempt fails and puts back the earlier value after a success.
				IpAtivo = getMensagemErro() == "";
			}
			catch
			{
				IpAtivo = false;
			}

			return IpAtivo;
		}

		/// <summary>
		/// Replaces accented letters one character at a time using two strings paired by index: the
		/// character at position i of the first becomes the character at position i of the second,
		/// so both must keep the same length and order. Example: 'Ação' becomes 'Acao' because 'ç'
		/// and 'ã' sit at the same positions as 'c' and 'a'. Characters not in the first string
		/// pass through unchanged; a null texto throws.
		/// </summary>
		public static string RemoveAcentos(string texto)
		{

			string textosAcento = "àâêôûãõáéíóúçüÀÂÊÔÛÃÕÁÉÍÓÚÇÜèÈìÌòÒùÙäÄëËïÏöÖ";

			string textoSemAcento = "aaeouaoaeioucuAAEOUAOAEIOUCUeEiIoOuUaAeEiIoO";

			for (int i = 0; i < textosAcento.Length; i++)
			{

				texto = texto.Replace(textosAcento[i], textoSemAcento[i]);

			}

			return texto;
		}

		/// <summary>
		/// Linear, case-sensitive search by column name; when nothing matches, a fresh TColuna is
		/// returned instead of null, so callers can read Tipo without a null check.
		/// </summary>
		private TColuna BuscaColuna(TGrupoCampos campos, string campo)
		{
			foreach (TColuna c in campos.Colunas)
			{

				if (c.Nome == campo)
				{
					return c;
				}
			}

			return new TColuna();
		}

		/// <summary>
		/// Makes dt match the column list in campos and fills it from a JSON array of objects.
		/// Columns are added only when missing, with their .NET type resolved from Tipo. When dados
		/// is null or empty the existing rows are kept; otherwise the table is cleared and rebuilt
		/// from the array. The table is then accepted, activated and given its primary key, so it
		/// leaves this method with no pending changes.
		/// </summary>
		public void AlimentaDataTable(ref ERPDataTable dt, TGrupoCampos campos, String dados)
		{

			for (int k = 0; k < campos.Colunas.Count(); k++)
			{

				bool criar = true;

				// Only names are compared, case-sensitively; a column that already exists keeps
				// its original type even if Tipo differs.
				foreach (DataColumn c in dt.Columns)
				{
					if (c.ColumnName == campos.Colunas[k].Nome)
					{
						criar = false;
					}
				}

				if (criar)
				{
					// Tipo must be a full type name such as System.String, because Type.GetType
					// returns null for a name it cannot resolve.
					dt.Columns.Add(campos.Colunas[k].Nome, Type.GetType((campos.Colunas[k].Tipo)));
				}
			}

			if ((dados != null) && (dados != ""))
			{

				// Clearing before parsing means the received array replaces, rather than merges
				// with, the rows loaded earlier.
				dt.Clear();

				JArray registros = JArray.Parse(dados);

				foreach (JToken p in registros)
				{

					// Each element is serialized and parsed again to get a JObject; an element
					// that is not a JSON object makes JObject.Parse throw.
					JObject objetoJson = JObject.Parse(JsonConvert.SerializeObject(p));

					DataRow novaDataRow = dt.NewRow();

					foreach (KeyValuePair<string, JToken> p1 in objetoJson)
					{
						// The JSON key must equal a column name in campos; the checks below write
						// a value only when the column's Tipo is one of the listed strings, so any
						// other key leaves that field at its default.
						TColuna coluna = BuscaColuna(campos, p1.Key);

						if (coluna.Tipo == "System.String")
						{
							novaDataRow[p1.Key] = (string)p1.Value;
						}

						if (coluna.Tipo == "System.Int16" ||
							coluna.Tipo == "System.Int32" ||
							coluna.Tipo == "System.Int64")
						{
							// All three integer kinds read the JSON value as long before it is
							// stored in the row.
							novaDataRow[p1.Key] = (long)p1.Value;
						}


						if (coluna.Tipo == "System.Decimal" ||
							coluna.Tipo == "System.Single")
						{
							// Decimal and Single columns both read the JSON value as double.
							novaDataRow[p1.Key] = (double)p1.Value;
						}


						// System.Date and System.DateTime are handled the same way; both read the
						// token as DateTime.
						if (coluna.Tipo == "System.Date")
						{
							novaDataRow[p1.Key] = (DateTime)p1.Value;
						}

						if (coluna.Tipo == "System.DateTime")
						{
							novaDataRow[p1.Key] = (DateTime)p1.Value;
						}

						if (coluna.Tipo == "System.Boolean")
						{
							novaDataRow[p1.Key] = (bool)p1.Value;
						}

						if (coluna.Tipo == "System.Byte[]")
						{
							// Binary columns arrive as Base64 text and are decoded here.
							novaDataRow[p1.Key] = Convert.FromBase64String((String) p1.Value);
						}
					}

					dt.Rows.Add(novaDataRow);

				}
			}

			// Accepting marks the loaded rows Unchanged, so a later save sees only edits made
			// after this point.
			dt.AcceptChanges();

			dt.Activate(dt.NomeTabela, dt.ChavePrimaria, campos.Colunas);

			// Builds the key from the column names in ChavePrimaria; a name with no matching
			// column leaves a null slot in pks.
			if (dt.ChavePrimaria != null)
			{
				DataColumn[] pks = new DataColumn[dt.ChavePrimaria.Length];

				for (int i = 0; i < dt.ChavePrimaria.Length; i++)
				{
					foreach (DataColumn c in dt.Columns)
					{

						if (c.ColumnName == dt.ChavePrimaria[i])
						{
							pks[i] = c;
						}
					}
				}

				// True whenever ChavePrimaria has at least one entry, because pks was created with
				// that length.
				if (pks.Count() > 0)
				{
					dt.PrimaryKey = pks;
				}
			}

		}

		/// <summary>
		/// Strips the punctuation used in masks: dot, slash, hyphen, space and parentheses.
		/// Example: '(11) 9123-4567' becomes '1191234567'. Letters and other symbols stay; a null
		/// Texto throws.
		/// </summary>
		public string RemoveMascara(string Texto)
		{
			string pcTexto = Texto;

			pcTexto = pcTexto.Replace(".", "");
			pcTexto = pcTexto.Replace("/", "");
			pcTexto = pcTexto.Replace("-", "");
			pcTexto = pcTexto.Replace(" ", "");
			pcTexto = pcTexto.Replace("(", "");
			pcTexto = pcTexto.Replace(")", "");
			// Only whitespace other than the plain spaces already removed, such as tabs at either
			// end, can still be trimmed here.
			pcTexto = pcTexto.Trim();

			return pcTexto;
		}


		/// <summary>
		/// GZip-compresses the text and returns it as Base64; DescomprimirString reverses it. A
		/// null input gives an empty string rather than an exception.
		/// </summary>
		public string ComprimirString(string Conteudo)
		{
			if (Conteudo == null)
				return "";

			byte[] b;

			using (var ms = new MemoryStream())
			using (var gzip = new GZipOutputStream(ms))
			using (var sw = new StreamWriter(gzip))
			{
				sw.Write(Conteudo);
				sw.Flush();

				// Finish writes the GZip trailer into ms while the streams are still open; reading
				// ms.Length before this would capture a truncated stream that fails to decompress.
				gzip.Finish();
				b = new byte[ms.Length];

				// Rewinds because writing left the position at the end of the stream.
				ms.Seek(0, SeekOrigin.Begin);

				int RDados = ms.Read(b, 0, b.Length);
			}

			String RetornoB64 = Convert.ToBase64String(b);

			if (RetornoB64 == null)
				RetornoB64 = "";

			return RetornoB64;

		}

		/// <summary>
		/// Current local time in the device culture's default format, followed by the status text.
		/// </summary>
		public static string MensagemOperacao()
		{
			return DateTime.Now.ToString() + " - Serviço em operação.";
		}

		/// <summary>
		/// Lower-cases everything, then upper-cases the first character and each character that
		/// follows a plain space. Example: 'JOÃO DA silva' gives 'João Da Silva'. Tabs, hyphens and
		/// apostrophes do not start a new word; a null value throws.
		/// </summary>
		public static string UpperCaseWords(string value)
		{
			value = value.ToLowerInvariant();
			char[] array = value.ToCharArray();
			// Handle the first letter in the string.
			if (array.Length >= 1)
			{
				if (char.IsLower(array[0]))
				{
					array[0] = char.ToUpper(array[0]);
				}
			}
			// Scan through the letters, checking for spaces.
			// ... Uppercase the lowercase letters following spaces.
			for (int i = 1; i < array.Length; i++)
			{
				if (array[i - 1] == ' ')
				{
					if (char.IsLower(array[i]))
					{
						array[i] = char.ToUpper(array[i]);
					}
				}
			}
			return new string(array);
		}

		public static string MensagemErroHash()
		{
			string msg = "Cálculo do hash incorreto. Não é possível continuar!";

			return msg;

		}

		public static string MensagemAgendamentoConflito()
		{
			string Msg = "Operação não permitida:" + Environment.NewLine + "- O horário selecionado conflita com outro agendamento.";

			return Msg;
		}

		public void LiberaUtils()
		{

		}

		/// <summary>
		/// Compact JSON; the two-argument overload holds the serializer options used.
		/// </summary>
		public string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		/// <summary>
		/// Typed wrapper: the FromJson result is cast to T, so a JSON null for a value type T
		/// throws on the unboxing cast.
		/// </summary>
		public T FromJson<T>(string input)
		{
			return (T)FromJson(input, typeof(T));
		}

		/// <summary>
		/// Appends a SHA-256 check field to a JSON object text: the hash covers the whole request
		/// plus a fixed suffix, then the last character is cut off and ,"Verificador":"HASH"} is
		/// added. Example: '{"a":1}' becomes '{"a":1,"Verificador":"..."}'. The input must end with
		/// '}' and hold at least one member, otherwise the result is not valid JSON; an empty
		/// string makes Substring throw.
		/// </summary>
		public string AdicionaVerificadorRequest(String requisicao)
		{
			// The hash is taken before the brace is removed, so whoever checks it must hash the
			// request as it was before this field was added.
			String hash = HashSHA256(requisicao + "<VERIFICADOR_SALT>");
			requisicao = requisicao.Substring(0, requisicao.Length - 1);
			requisicao += ",\"Verificador\":\"" + hash + "\"}";

			return requisicao;

		}

		/// <summary>
		/// Returns the SHA-256 of the UTF-8 bytes as 64 upper-case hex characters; each byte is
		/// written with {0:x2} and the whole string is upper-cased at the end.
		/// </summary>
		string HashSHA256(string text)
		{
			var hashstring = new SHA256Managed();
			string hash = string.Empty;
			byte[] hashValue = hashstring.ComputeHash(Encoding.UTF8.GetBytes(text), 0, Encoding.UTF8.GetByteCount(text));
			foreach (byte x in hashValue)
			{
				hash += string.Format("{0:x2}", x);
			}

			hashstring.Dispose();

			return hash.ToUpper();
		}

		/// <summary>
		/// Returns a new array holding arrayToResize followed by elementsArray; neither input is
		/// changed and either may be empty, but a null array throws.
		/// </summary>
		public T[] AppendToArray<T>(T[] arrayToResize, T[] elementsArray)
		{
			var arrayLength = (arrayToResize.Length + elementsArray.Length);

			T[] result = new T[arrayLength];

			for (var i = 0; i < arrayToResize.Length; i++)
			{
				result[i] = arrayToResize[i];
			}

			var increment = 0;
			// i fills the slots after the first array's elements while increment walks
			// elementsArray from index 0.
			for (var i = arrayToResize.Length; i < arrayLength; i++)
			{
				result[i] = elementsArray[increment];
				increment++;
			}

			return result;
		}

		/// <summary>
		/// Wraps a message in a fixed HTML e-mail template; each Environment.NewLine becomes two
		/// HTML line breaks. The message is inserted as is, without HTML escaping.
		/// </summary>
		public static string ConverteParaHTML(string Mensagem)
		{
			Mensagem = Mensagem.Replace(Environment.NewLine, "<br><br>");

			string mensagemHTML = "<meta http-equiv=\"Content-Type\" content=\"text/html; charset=iso-8859-1\"><img src=\"http://servidor.example/LeituraEmailTemplate/LeituraEmail.aspx?id=27619888\" width=\"1\" height=\"1\"><!DOCTYPE html PUBLIC \"-//W3C//DTD XHTML 1.0 Transitional//EN\"\"http://www.w3.org/TR/xhtml1/DTD/xhtml1-transitional.dtd\"> <html xmlns=\"http://www.w3.org/1999/xhtml\"> <body> <table cellspacing=\"0\" cellpadding=\"0\" style=\"width: 532px; text-align: center; border: none; margin: 0 auto; background-color: #ae1e24;\"> <tr border=\"0\" style=\"border:none; background-color: #ae1e24; width: 532px; margin: 0 auto; margin-bottom: -4px; \"><td style=\"padding: 30px; font-size: 20px; font-family: arial; color: #fff;\"> <p>" + Mensagem + "</p></td></tr> </table> </div> </body> </html> ";

			return mensagemHTML;

		}

		/// <summary>
		/// Encodes text as hex pairs with a chained shift and a repeating key. The first pair is
		/// the starting shift; for each character, Num = (code + shift) % 255, then Num is XORed
		/// with the next key character, written as hex and used as the shift for the following
		/// character. Example: with a starting shift of 10 and 'A' (65), Num is 75 before the XOR.
		/// Because each output feeds the next step, decoding has to run left to right.
		/// </summary>
		public string Criptografa(string Texto)
		{
			char[] chave = ("<CHAVE_CRIPTOGRAFIA>").ToCharArray();
			string Cmd = "";
			System.Text.StringBuilder Retorno = new System.Text.StringBuilder();

			Random semente = new Random();

			int KEY_256 = semente.Next(256);
			KEY_256 = 10;
			// The starting shift is written as two hex digits padded with 0, so a shift of 10 is
			// written as 0A.
			Cmd = KEY_256.ToString("X");
			if (Cmd.Length == 1)
				Cmd = "0" + Cmd;

			Retorno.Append(Cmd);

			int Ch = 0;

			int Chave_Len = chave.Length;
			for (int i = 0; i < Texto.Length; ++i)
			{
				int Num = (Texto[i] + KEY_256) % 255;
				// Ch counts 1 to Chave_Len and then wraps back to 1, so chave[Ch - 1] cycles
				// through indexes 0 to Chave_Len - 1 in order.
				if (Ch >= Chave_Len)
				{
					Ch = 1;
				}
				else
				{
					Ch = (Ch + 1);
				}

				short Chave_Cript = (short)chave[Ch - 1];
				Num = Num ^ Chave_Cript;
				Cmd = Num.ToString("X");

				if (Cmd.Length == 1)
					Cmd = "0" + Cmd;
				Retorno.Append(Cmd);
				// The encoded value becomes the next shift, chaining each character to the one
				// before it.
				KEY_256 = Num;
			}

			return Retorno.ToString();
		}

		/// <summary>
		/// Hashes the password between fixed prefix and suffix strings with HashSHA256, giving 64
		/// upper-case hex characters; the same input always gives the same output, so stored values
		/// can be compared directly.
		/// </summary>
		public string CriptografaSenha(string senha)
		{
			string ret = HashSHA256("<SENHA_SALT_INICIO>" + senha + "<SENHA_SALT_FIM>");

			return ret;
		}

		/// <summary>
		/// Builds a full HTML e-mail page with Titulo in the header row and Mensagem in the body,
		/// newlines turned into two line breaks; both are inserted without HTML escaping.
		/// </summary>
		public static string MontaHtmlModeloValmero(string Titulo, string Mensagem)
		{

			Mensagem = Mensagem.Replace(Environment.NewLine, "<br><br>");

			string html = "<!DOCTYPE html> <html lang=\"pt-br\">  <head>     <meta http-equiv=\"Content-Type\" content=\"text/html; charset=utf-8\">     <meta name=\"viewport\" content=\"width=device-width, initial-scale=1\">     <!-- So that mobile webkit will display zoomed in -->     <meta name=\"format-detection\" content=\"telephone=no\">     <!-- disable auto telephone linking in iOS -->     <title></title>     <style type=\"text/css\">         /* Outlook link fix */                  #outlook a {             padding: 0;         }         /* Hotmail background & line height fixes */                  .ExternalClass * {             line-height: 100%;         }                  .ExternalClass {             width: 100% !important;         }                  .ExternalClass,         .ExternalClass p,         .ExternalClass span,         .ExternalClass font,         .ExternalClass td,         .ExternalClass div {             line-height: 100%;         }         /* Re-style iPhone automatic links (eg. phone numbers) */                  .applelinks a {             color: #222222;             text-decoration: none;         }         /* Hotmail symbol fix for mobile devices */                  .ExternalClass img[class^=Emoji] {             width: 10px !important;             height: 10px !important;             display: inline !important;         }                  body {             -webkit-text-size-adjust: none;             -ms-text-size-adjust: 100%;             mso-line-height-rule: exactly;             -webkit-font-smoothing: antialiased;             margin: 0;             padding: 0;             width: 100%;             font-family: Verdana, Geneva, sans-serif;             font-size: 13px;             color: #1f2024;             background-color: #e8edf3;         }                  img {             display: block;             border: none;             border-left: 0px;             border-right: 0px;             outline: none;             text-decoration: none;             -ms-interpolation-mode: bicubic;         }                  a img {             border: none;         }                  table {             font-size: 13px;         }                  table td {             border-collapse: collapse;         }                  @media (max-width: 559px) {             table[class=\"block\"],             .block {                 width: 100% !important;             }         }     </style> </head>  <body leftmargin=\"0\" topmargin=\"0\" marginwidth=\"0\" marginheight=\"0\" yahoo=\"fix\" bgcolor=\"#e8edf3\" style=\"font-family:Verdana, Geneva, sans-serif;font-size:13px;color:#1f2024;\">     <table width=\"100%\" align=\"center\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" bgcolor=\"#000000\" style=\"max-width:650px;font-family:Verdana, Geneva, sans-serif;\">         <tr>             <td height=\"15\" style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td height=\"30\" align=\"center\" style=\"display\">                 <a href=\"\" title=\"Sony\" target=\"_blank\"><img src=\"http://servidor.example/diversos/logo_white.png\" width=\"171\" height=\"39\" border=\"0\" style=\"display:block;outline:none;border:none;border-left:0px;border-right:0px;\" alt=\"Sony\"></a>             </td>         </tr>         <tr>             <td height=\"15\" style=\"font-size:1px;\">&nbsp;</td>         </tr>     </table>     <table width=\"100%\" align=\"center\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" bgcolor=\"#ffffff\" style=\"max-width:650px;font-family:Verdana, Geneva, sans-serif;font-size:13px;color:#605d5d\">         <tr>             <td width=\"45\" style=\"font-size:1px;\">&nbsp;</td>             <td>                 <table width=\"100%\" class=\"block\" align=\"left\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" style=\"color:#1f2024;\">                     <tbody>                         <tr>                             <td height=\"45\" align=\"center\" style=\"font-size:20px;text-align:center\">" + Titulo + "</td>                         </tr>                     </tbody>                 </table>             </td>             <td width=\"45\" style=\"font-size:1px;\">&nbsp;</td>         </tr>     </table>     <table width=\"100%\" align=\"center\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" bgcolor=\"#ffffff\" style=\"max-width:650px;font-family:Verdana, Geneva, sans-serif;font-size:13px;color:#1f2024;\">         <tr>             <td height=\"15\" style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>             <td> " + Mensagem + " </td>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>         </tr>     </table>     <table width=\"100%\" align=\"center\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" bgcolor=\"#ffffff\" style=\"max-width:650px;font-family:Verdana, Geneva, sans-serif;font-size:13px;\">         <tr>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>             <td>  \t\t\t<br>                 <br> <b>Atenciosamente,<br> Equipe Sistemas</b> </td>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td height=\"20\" style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>         </tr>     </table>     <table width=\"100%\" align=\"center\" cellspacing=\"0\" cellpadding=\"0\" border=\"0\" bgcolor=\"#1f2024\" style=\"max-width:650px;font-family:Verdana, Geneva, sans-serif;font-size:13px;color:#605d5d;\">         <tr>             <td height=\"20\" style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>             <td width=\"40\" style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td height=\"20\" style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td height=\"20\" style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>             <td style=\"font-size:1px;\">&nbsp;</td>         </tr>         <tr>             <td height=\"20\" style=\"font-size:1px;\"> </td>             <td style=\"font-size:1px;\"> </td>             <td style=\"font-size:1px;\"> </td>         </tr>     </table> </body>  </html> ";

			return html;
		}


		/// <summary>
		/// Returns the default value, as text, for a known table and column pair, or an empty
		/// string when the pair is not listed. Names are compared exactly and case-sensitively.
		/// Several tables share column names such as ATIVO or TIPO with different defaults, so both
		/// names matter.
		/// </summary>
		public string GetDefaultValue(string NomeTabela, string NomeColuna)
		{
			// An empty table name can never match, so it returns early.
			if (NomeTabela == "")
				return "";

			//ATE_AGENDA
			if (NomeTabela == "ATE_AGENDA")
			{
				if (NomeColuna == "TIPO_AUSENCIA")
					return "0";
			}

			//ATE_ATENDIMENTO
			if (NomeTabela == "ATE_ATENDIMENTO")
			{
				if (NomeColuna == "FECHADO")
					return "0";
				if (NomeColuna == "TRANSACAO_ENTRADA")
					return "0";
				if (NomeColuna == "VENDA_PERDIDA")
					return "0";
				// This ORIGEM and GER_MENSAGEM.STATUS are the only defaults given as letters ('M'
				// and 'P'); every other listed default is 0 or 1.
				if (NomeColuna == "ORIGEM")
					return "M";
				if (NomeColuna == "SMS_AUTOMATICO_ENVIADO")
					return "0";
				if (NomeColuna == "LEAD_PENDENTE")
					return "0";
				if (NomeColuna == "INICIATIVA_ATIVO")
					return "0";
			}


			//ATE_CAMPANHA
			if (NomeTabela == "ATE_CAMPANHA")
			{
				if (NomeColuna == "PENDENTE")
					return "0";
			}

			//ATE_EMAIL
			if (NomeTabela == "ATE_EMAIL")
			{
				if (NomeColuna == "STATUS")
					return "0";
				if (NomeColuna == "DESCADASTRADO")
					return "0";
			}

			//CHAT_CAPA
			if (NomeTabela == "CHAT_CAPA")
			{
				if (NomeColuna == "ANDAMENTO")
					return "1";
				if (NomeColuna == "TERMINO_PENDENTE")
					return "0";
				if (NomeColuna == "EXCLUIDO_CLIENTE")
					return "0";
				if (NomeColuna == "ENCERRAMENTO_SOLICITADO")
					return "0";

			}

			//CHAT_ITEM
			if (NomeTabela == "CHAT_ITEM")
			{
				if (NomeColuna == "TIPO")
					return "0";
			}

			//GER_DEPARTAMENTO
			if (NomeTabela == "GER_DEPARTAMENTO")
			{
				if (NomeColuna == "ATIVO")
					return "1";
				if (NomeColuna == "DISPONIVEL_CHAT")
					return "0";
				if (NomeColuna == "TIPO")
					return "0";
			}

			//GER_FUNCAO
			if (NomeTabela == "GER_FUNCAO")
			{
				if (NomeColuna == "VISIVEL_MOBILE")
					return "0";

			}

			//FAT_CATEGORIA_CLIENTE
			if (NomeTabela == "FAT_CATEGORIA_CLIENTE")
			{
				if (NomeColuna == "VISIVEL_APP")
					return "1";

			}

			//FAT_CLIENTE
			if (NomeTabela == "FAT_CLIENTE")
			{
				if (NomeColuna == "SITUACAO_CREDITO")
					return "0";
				if (NomeColuna == "STATUS_EMAIL")
					return "0";
				if (NomeColuna == "ACEITA_POS_VENDA")
					return "1";
				if (NomeColuna == "BANIDO")
					return "0";
				if (NomeColuna == "HOMOLOGACAO")
					return "0";
				if (NomeColuna == "DESINSTALOU")
					return "0";

			}

			//FAT_MOVIMENTO_CAPA
			if (NomeTabela == "FAT_MOVIMENTO_CAPA")
			{
				if (NomeColuna == "TRANSACAO_DEVOLUCAO")
					return "0";
			}

			//GER_APROVACAO
			if (NomeTabela == "GER_APROVACAO")
			{
				if (NomeColuna == "SITUACAO")
					return "0";
			}

			//GER_ARQUIVO_PACOTE
			if (NomeTabela == "GER_ARQUIVO_PACOTE")
			{
				if (NomeColuna == "EDITANDO")
					return "1";
			}

			//GER_ARQUIVO
			if (NomeTabela == "GER_ARQUIVO")
			{
				if (NomeColuna == "ORIGEM_CAMPANHA")
					return "0";
			}

			//GER_EMPRESA
			if (NomeTabela == "GER_EMPRESA")
			{
				if (NomeColuna == "SMTP_SSL")
					return "0";
				if (NomeColuna == "E_MAIL_ANEXAR_IMAGEM")
					return "0";
				if (NomeColuna == "SMS_AUTOMATICO")
					return "0";
				if (NomeColuna == "SMS_HORAS_ANTES")
					return "0";
				if (NomeColuna == "SOLICITA_MOTIVO_AGENDA")
					return "0";
				if (NomeColuna == "E_MAIL_COPIAR_ENVIADO")
					return "0";
				if (NomeColuna == "E_MAIL_IMAP_SSL")
					return "0";
				if (NomeColuna == "DISPONIVEL_AGENDAMENTOS")
					return "0";
				if (NomeColuna == "CONTROLA_CONTATOS")
					return "0";
				if (NomeColuna == "VERSAO_FOTO")
					return "0";
			}

			//GER_EMPRESA_GRUPO
			if (NomeTabela == "GER_EMPRESA_GRUPO")
			{
				if (NomeColuna == "INTEGRACAO_EXTERNA")
					return "0";
				if (NomeColuna == "ATUALIZA_CADASTRO_DMS")
					return "0";
				if (NomeColuna == "EM_OPERACAO")
					return "0";
				if (NomeColuna == "ATUALIZACAO_AUTOMATICA")
					return "1";
				if (NomeColuna == "MOSTRA_HISTORICO_GARANTIA")
					return "0";
				if (NomeColuna == "POSSUI_RADIO")
					return "0";
			}

			//GER_ESPECIALIDADE
			if (NomeTabela == "GER_ESPECIALIDADE")
			{
				if (NomeColuna == "ATIVO")
					return "1";
			}

			//GER_MENSAGEM
			if (NomeTabela == "GER_MENSAGEM")
			{
				if (NomeColuna == "STATUS")
					return "P";
			}

			//GER_MODELO_HTML
			if (NomeTabela == "GER_MODELO_HTML")
			{
				if (NomeColuna == "ATIVO")
					return "1";
			}

			//GER_MOTIVO
			if (NomeTabela == "GER_MOTIVO")
			{
				if (NomeColuna == "ATIVO")
					return "1";
			}

			//GER_NOTIFICACAO
			if (NomeTabela == "GER_NOTIFICACAO")
			{
				if (NomeColuna == "STATUS")
					return "1";
			}

			//GER_ORIGEM_TRAFEGO
			if (NomeTabela == "GER_ORIGEM_TRAFEGO")
			{
				if (NomeColuna == "ATIVO")
					return "1";
			}

			//GER_PROMOCOES_APP
			if (NomeTabela == "GER_PROMOCOES_APP")
			{
				if (NomeColuna == "TIPO")
					return "0";
				if (NomeColuna == "VERSAO")
					return "0";
			}

			//GER_SERVIDOR
			if (NomeTabela == "GER_SERVIDOR")
			{
				// GER_SERVIDOR.ATIVO defaults to 0, unlike the other ATIVO columns listed here,
				// which default to 1.
				if (NomeColuna == "ATIVO")
					return "0";
			}

			//GER_USUARIO
			if (NomeTabela == "GER_USUARIO")
			{
				if (NomeColuna == "LOG_ATIVO")
					return "0";
				if (NomeColuna == "SILENCIAR_FORA_EXPEDIENTE")
					return "0";
			}

			//GER_VERSAO_APP
			if (NomeTabela == "GER_VERSAO_APP")
			{
				if (NomeColuna == "HABILITADO")
					return "0";
			}

			//GER_VERSAO_CLIENT
			if (NomeTabela == "GER_VERSAO_CLIENT")
			{
				if (NomeColuna == "HABILITADO")
					return "0";
			}

			//GER_VERSAO_CLIENT_MOBILE
			if (NomeTabela == "GER_VERSAO_CLIENT_MOBILE")
			{
				if (NomeColuna == "HABILITADO")
					return "0";
			}

			//GER_VERSAO_SERVICOS
			if (NomeTabela == "GER_VERSAO_SERVICOS")
			{
				if (NomeColuna == "VERSAO_PRINCIPAL")
					return "0";
			}

			//ITEM_ESTOQUE
			if (NomeTabela == "ITEM_ESTOQUE")
			{
				if (NomeColuna == "QTD_MINIMA")
					return "0";
			}

			//ITEM_ESTOQUE_LOCACAO
			if (NomeTabela == "ITEM_ESTOQUE_LOCACAO")
			{
				if (NomeColuna == "QTD_CONTABIL")
					return "0";
				if (NomeColuna == "QTD_ALOCADO")
					return "0";
			}

			//OFI_CHECKIN_ITEM
			if (NomeTabela == "OFI_CHECKIN_ITEM")
			{
				if (NomeColuna == "ATIVO")
					return "1";
			}

			//VEI_ESTOQUE
			if (NomeTabela == "VEI_ESTOQUE")
			{
				if (NomeColuna == "FOTO_PENDENTE")
					return "0";
			}

			//VEI_CATALOGO_MODELO_FOTO
			if (NomeTabela == "VEI_CATALOGO_MODELO_FOTO")
			{
				if (NomeColuna == "TIPO")
					return "0";
				if (NomeColuna == "VERSAO")
					return "0";
			}

			//VEI_MODELO_FOTO
			if (NomeTabela == "VEI_MODELO_FOTO")
			{
				if (NomeColuna == "TIPO")
					return "0";
				if (NomeColuna == "VERSAO")
					return "0";
			}

			// Tables or columns not listed fall through to an empty string.
			return "";
		}

		/// <summary>
		/// Serializes value to JSON text, indented when ident is true. Null members are skipped,
		/// reference loops are cut rather than throwing, and dates are written without time-zone
		/// conversion. The options are set on the shared serializer, so they remain set for later
		/// calls. A null value throws at GetType.
		/// </summary>
		public string ToJson(object value, bool ident)
		{
			Type type = value.GetType();
			json.NullValueHandling = NullValueHandling.Ignore;
			json.DateTimeZoneHandling = DateTimeZoneHandling.Unspecified;
			json.ObjectCreationHandling = ObjectCreationHandling.Replace;
			json.MissingMemberHandling = MissingMemberHandling.Ignore;
			json.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

			StringWriter writer = new StringWriter();
			JsonTextWriter jsonWriter = new JsonTextWriter(writer);
			if (ident)
			{
				jsonWriter.Formatting = Formatting.Indented;
			}
			else
			{
				jsonWriter.Formatting = Formatting.None;
			}

			// Forces double quotes so the output is standard JSON.
			jsonWriter.QuoteChar = '"';
			json.Serialize(jsonWriter, value);
			// The text is taken from the StringWriter before the writers are closed.
			string output = writer.ToString();
			jsonWriter.Close();
			writer.Close();
			writer.Dispose();

			return output;
		}


		/// <summary>
		/// Deserializes jsonText into valueType with the shared serializer: unknown JSON members
		/// are ignored, null values leave the target's existing value in place, and collections are
		/// replaced rather than appended to. Date handling set by an earlier ToJson call still
		/// applies. Malformed JSON throws, and nothing is caught here.
		/// </summary>
		public object FromJson(string jsonText, Type valueType)
		{
			StringReader sr = null;
			JsonTextReader jsonRead = null;
			object result = null;

			json.NullValueHandling = NullValueHandling.Ignore;
			json.ObjectCreationHandling = ObjectCreationHandling.Replace;
			json.MissingMemberHandling = MissingMemberHandling.Ignore;
			json.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

			sr = new StringReader(jsonText);

			jsonRead = new JsonTextReader(sr);

			result = json.Deserialize(jsonRead, valueType);

			jsonRead.Close();

			sr.Dispose();

			return result;
		}

		/// <summary>
		/// UTF-8 bytes of dados as Base64, with no byte-order mark; a null dados throws.
		/// </summary>
		public string StringToBase64(string dados)
		{
			var encoding = new UTF8Encoding();
			Byte[] bytes = encoding.GetBytes(dados);
			return Convert.ToBase64String(bytes);
		}

		public DateTime DataHoraAtual()
		{
			return DateTime.Now;
		}

		/// <summary>
		/// Local offset from UTC in whole hours as text, for example -3; the difference between the
		/// two clock reads is rounded, so the tiny gap between the reads does not show.
		/// </summary>
		public static string FusoHorarioAtual()
		{
			return Math.Round((DateTime.Now - DateTime.UtcNow).TotalHours, 0).ToString();
		}

		/// <summary>
		/// POSTs requisicao as UTF-8 and returns the response body, trying up to three times. A
		/// failed attempt writes a connection message into the error slot and waits 1.5 seconds
		/// before the next one. If all three fail, the result is an empty string and the slot holds
		/// that message, so callers must check getMensagemErro to tell failure from an empty body.
		/// </summary>
		public string HttpPost(string url, string requisicao)
		{
			string retorno = "";
			int contagem = 0;
			// Snapshot of the slot as it stood before this call.
			string mensagemAnterior = lcMensagemErro;

			while (contagem < 3)
			{
				contagem++;

				try
				{
					var httpWebRequest = System.Net.WebRequest.Create(url);
					httpWebRequest.Method = "POST";
					// The 20-second timeout applies to obtaining the request stream and to waiting
					// for the response.
					httpWebRequest.Timeout = 20000;

					Byte[] Dados = System.Text.Encoding.UTF8.GetBytes(requisicao);
					// Set from the byte count, not the character count, since accented characters
					// take more than one UTF-8 byte.
					httpWebRequest.ContentLength = Dados.Length;

					var oStream = httpWebRequest.GetRequestStream();

					oStream.Write(Dados, 0, Dados.Length);
					oStream.Close();

					using (var response = httpWebRequest.GetResponse())
					{
						oStream = response.GetResponseStream();
						StreamReader reader = new System.IO.StreamReader(oStream);

						retorno = reader.ReadToEnd();
						reader.Close();
						oStream.Close();
						response.Close();
					}
				}
				catch
				{
					// Any exception, HTTP error statuses included, counts as a failed attempt.
					lcMensagemErro = "Internet não disponível no momento.";
					// Blocks the calling thread for the pause, including after the third and last
					// failed attempt.
					Thread.Sleep(1500);
					continue;
				}

				lcMensagemErro = mensagemAnterior; // a nova tentativa recebeu: a falha anterior não vale
				break;
			}

			return retorno;
		}

		/// <summary>
		/// Reverses ComprimirString: Base64 to bytes, GZip-decompressed in 2048-byte chunks and
		/// decoded as UTF-8. On any failure, such as bad Base64 or data that is not GZip, the error
		/// slot is set and null is returned, so callers must check for null.
		/// </summary>
		public string DescomprimirString(string requisicao)
		{
			try
			{

				byte[] input = Convert.FromBase64String(requisicao);

				var memoryStream = new MemoryStream(input);
				var compressStream = new GZipInputStream(memoryStream);

				var buffer = new byte[2048];
				var charBuffer = new char[2048];

				// A single Decoder keeps partial multi-byte sequences between chunks, so a
				// character split across two 2048-byte reads still decodes correctly.
				var decoder = System.Text.Encoding.UTF8.GetDecoder();
				var stringBuilder = new System.Text.StringBuilder();

				while (true)
				{
					var readBytes = compressStream.Read(buffer, 0, buffer.Length);
					// Read returns 0 only at the end of the decompressed data.
					if (readBytes == 0)
						break;

					var readChars = decoder.GetChars(buffer, 0, readBytes, charBuffer, 0);
					stringBuilder.Append(charBuffer, 0, readChars);
				}
				memoryStream.Flush();
				memoryStream.Dispose();
				compressStream.Flush();
				compressStream.Dispose();

				return stringBuilder.ToString();
			}
			catch
			{
				lcMensagemErro = "Falha ao processar retorno recebido.";
				return null;
			}



		}

		/// <summary>
		/// Produces the same kind of GZip-then-Base64 output as ComprimirString, but writes the
		/// UTF-8 bytes directly instead of through a StreamWriter; a null text throws.
		/// </summary>
		string ComprimirString2(string text)
		{
			var buffer = System.Text.Encoding.UTF8.GetBytes(text);
			var ms = new MemoryStream();

			using (var zip = new GZipOutputStream(ms))
			{
				zip.Write(buffer, 0, buffer.Length);
				// IsStreamOwner = false keeps ms open when the GZip stream closes; closing is what
				// writes the trailer, and ms must still be readable afterwards.
				zip.IsStreamOwner = false;
				zip.Close();
			}

			ms.Seek(0, SeekOrigin.Begin);
			var compressed = new byte[ms.Length];
			ms.Read(compressed, 0, compressed.Length);

			return Convert.ToBase64String(compressed);
		}

		/// <summary>
		/// Waits while the LOGANDO application property is true, checking every 5 ms for at most
		/// 2000 checks, which is roughly ten seconds or more since each Sleep lasts at least 5 ms.
		/// It returns when the flag clears or the limit is reached, without telling the caller
		/// which; the calling thread is blocked meanwhile.
		/// </summary>
		public void AnalisaProcessoLogin()
		{

			if (Convert.ToBoolean(Application.Current.Properties["LOGANDO"]))
			{
				int Cont = 0;
				while (Convert.ToBoolean(Application.Current.Properties["LOGANDO"]))
				{
					Cont = Cont + 1;
					System.Threading.Thread.Sleep(5);
					if (Cont > 2000)
					{
						break;
					}
				}
			}

			return;

		}

		/// <summary>
		/// SQL Server date-time literal: the year is zero-padded to 4 digits and the other parts to
		/// 2, wrapped as convert(DATETIME, 'yyyy-MM-dd HH:mm:ss', 21). Example: year 987 becomes
		/// 0987 and 9 hours becomes 09. Milliseconds are dropped.
		/// </summary>
		private string DataHoraPDtHrSQL(DateTime PData)
		{
			string Retorno;
			string Ano = Convert.ToString(PData.Year);
			if (Ano.Length < 4)
				Ano = new String('0', 4 - Ano.Length) + Ano;

			string Mes;
			if (PData.Month < 10)
				Mes = "0" + Convert.ToString(PData.Month);
			else
				Mes = Convert.ToString(PData.Month);
			string Dia;
			if (PData.Day < 10)
				Dia = "0" + Convert.ToString(PData.Day);
			else
				Dia = Convert.ToString(PData.Day);

			string Hora;
			if (PData.Hour < 10)
				Hora = "0" + Convert.ToString(PData.Hour);
			else
				Hora = Convert.ToString(PData.Hour);
			string Minuto;
			if (PData.Minute < 10)
				Minuto = "0" + Convert.ToString(PData.Minute);
			else
				Minuto = Convert.ToString(PData.Minute);
			string Seg;
			if (PData.Second < 10)
				Seg = "0" + Convert.ToString(PData.Second);
			else
				Seg = Convert.ToString(PData.Second);
			Retorno = "convert(DATETIME, '" + Ano + "-" + Mes + "-" + Dia + " " + Hora + ":" + Minuto + ":" + Seg + "', 21)";
			return Retorno;
		}

		/// <summary>
		/// GET with automatic GZip decompression; any failure, HTTP error statuses included, is
		/// swallowed and yields an empty string, and unlike HttpPost no error message is recorded.
		/// </summary>
		public string HttpGet(string url)
		{
			string result = string.Empty;
			try
			{
				HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
				httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip;


				using (HttpWebResponse response = (HttpWebResponse)httpWebRequest.GetResponse())
				using (Stream stream = response.GetResponseStream())
				using (StreamReader streamReader = new StreamReader(stream))
				{
					result = streamReader.ReadToEnd();
				}
			}
			catch
			{
			}

			return result;

		}

		/// <summary>
		/// Returns an anchor wrapping a styled button; Titulo and Url are inserted as is.
		/// </summary>
		public string BotaoHTML(string Titulo, string Url)
		{
			string BotaoPrincipal = "<a href=\"" + Url + "\"><button style=\"height:50px; width:300px; text-align:center; line-height:0px\"><h2><b>" + Titulo + "</b></h2></button></a>";
			return BotaoPrincipal;
		}

		/// <summary>
		/// Date-only SQL literal for the given database: Oracle uses TO_DATE with dd/mm/yyyy,
		/// Firebird CAST AS DATE, SQL Server convert(DATE, ..., 21). Any other kind, SQLite
		/// included, gives an empty string.
		/// </summary>
		public string DataPSql(DateTime PData, TTipoBanco BancoDados)
		{

			string Retorno = "";
			if (BancoDados == TTipoBanco.ORACLE)
				Retorno = "TO_DATE('" + PData.ToString("dd/MM/yyyy") + "','dd/mm/yyyy')";
			if (BancoDados == TTipoBanco.FIREBIRD)
				Retorno = "CAST('" + PData.ToString("yyyy-MM-dd") + "' AS DATE)";
			if (BancoDados == TTipoBanco.SQLSERVER)
				Retorno = "convert(DATE, '" + PData.ToString("yyyy-MM-dd") + "', 21)";

			return Retorno;
		}

		/// <summary>
		/// Turns one value into SQL literal text: strings are trimmed, quoted and have single
		/// quotes doubled (O'Brien becomes 'O''Brien'); integers are written as is; decimal and
		/// double use '.' whatever the culture; DateTime goes through DataHoraPSQL; bool becomes
		/// 1/0 or 'S'/'N' by database; byte arrays become Base64. A type not listed gives an empty
		/// string.
		/// </summary>
		public string ConverteValor(Type DataType, Object Valor, TTipoBanco BDType)
		{
			string Retorno = "";

			if (DataType == typeof(string))
			{
				Retorno = "'" + Valor.ToString().Trim().Replace("'", "''") + "'";
			}

			if (DataType == typeof(Int16) || DataType == typeof(Int32) || DataType == typeof(Int64))
			{
				Retorno = Valor.ToString();
			}

			if (DataType == typeof(decimal))
			{
				// A fresh NumberFormatInfo does not follow the device culture; setting the
				// separator keeps '.', so 12.5 stays 12.5 rather than 12,5.
				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";

				Retorno = ((decimal)Valor).ToString(nfi);

			}

			if (DataType == typeof(Double))
			{
				System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
				nfi.NumberDecimalSeparator = ".";

				Retorno = ((Double)Valor).ToString(nfi);

			}

			if (DataType == typeof(DateTime))
			{
				Retorno = DataHoraPSQL(Convert.ToDateTime(Valor), BDType);
			}

			if (DataType == typeof(bool))
			{
				// SQLite and SQL Server take 1/0; every other kind, Oracle and Firebird included,
				// gets the quoted letters 'S' and 'N'.
				if (BDType == TTipoBanco.SQLITE || BDType == TTipoBanco.SQLSERVER)
				{
					if ((bool)Valor)
					{
						Retorno = "1";
					}
					else
					{
						Retorno = "0";
					}
				}
				else
				{
					if ((bool)Valor)
					{
						Retorno = "'S'";
					}
					else
					{
						Retorno = "'N'";
					}
				}
			}

			// Binary values go out as bare Base64 text, not wrapped in quotes.
			if (DataType.Name == "Byte[]")
			{
				Retorno = Convert.ToBase64String((Byte[])Valor);
			}

			return Retorno;

		}


		/// <summary>
		/// Date-only SQL Server literal convert(DATE, 'yyyy-MM-dd', 21), padded like the date-time
		/// version.
		/// </summary>
		private string DataPDtSQL(DateTime PData)
		{
			string Retorno;
			string Ano = Convert.ToString(PData.Year);
			if (Ano.Length < 4)
				Ano = new String('0', 4 - Ano.Length) + Ano;

			string Mes;
			if (PData.Month < 10)
				Mes = "0" + Convert.ToString(PData.Month);
			else
				Mes = Convert.ToString(PData.Month);
			string Dia;
			if (PData.Day < 10)
				Dia = "0" + Convert.ToString(PData.Day);
			else
				Dia = Convert.ToString(PData.Day);

			Retorno = "convert(DATE, '" + Ano + "-" + Mes + "-" + Dia + "', 21)";
			return Retorno;
		}

		/// <summary>
		/// Firebird literal CAST('yyyy-MM-dd HH:mm:ss' AS TIMESTAMP), padded as in
		/// DataHoraPDtHrSQL.
		/// </summary>
		private string DataHoraPDtHrIB(DateTime PData)
		{
			string Retorno;
			string Ano = Convert.ToString(PData.Year);
			if (Ano.Length < 4)
				Ano = new String('0', 4 - Ano.Length) + Ano;

			string Mes;
			if (PData.Month < 10)
				Mes = "0" + Convert.ToString(PData.Month);
			else
				Mes = Convert.ToString(PData.Month);
			string Dia;
			if (PData.Day < 10)
				Dia = "0" + Convert.ToString(PData.Day);
			else
				Dia = Convert.ToString(PData.Day);

			string Hora;
			if (PData.Hour < 10)
				Hora = "0" + Convert.ToString(PData.Hour);
			else
				Hora = Convert.ToString(PData.Hour);
			string Minuto;
			if (PData.Minute < 10)
				Minuto = "0" + Convert.ToString(PData.Minute);
			else
				Minuto = Convert.ToString(PData.Minute);
			string Seg;
			if (PData.Second < 10)
				Seg = "0" + Convert.ToString(PData.Second);
			else
				Seg = Convert.ToString(PData.Second);
			Retorno = "CAST('" + Ano + "-" + Mes + "-" + Dia + " " + Hora + ":" + Minuto + ":" + Seg + "' AS TIMESTAMP)";
			return Retorno;
		}

		/// <summary>
		/// Oracle literal TO_DATE('dd/mm/yyyy hh:mi:ss', 'dd/mm/yyyy HH24:MI:SS'); the hour is
		/// written 0 to 23 to match HH24.
		/// </summary>
		private string DataHoraPDtHrOra(DateTime PData)
		{
			string Retorno;
			string Ano = Convert.ToString(PData.Year);
			if (Ano.Length < 4)
				Ano = new String('0', 4 - Ano.Length) + Ano;

			string Mes;
			if (PData.Month < 10)
				Mes = "0" + Convert.ToString(PData.Month);
			else
				Mes = Convert.ToString(PData.Month);
			string Dia;
			if (PData.Day < 10)
				Dia = "0" + Convert.ToString(PData.Day);
			else
				Dia = Convert.ToString(PData.Day);

			string Hora;
			if (PData.Hour < 10)
				Hora = "0" + Convert.ToString(PData.Hour);
			else
				Hora = Convert.ToString(PData.Hour);
			string Minuto;
			if (PData.Minute < 10)
				Minuto = "0" + Convert.ToString(PData.Minute);
			else
				Minuto = Convert.ToString(PData.Minute);
			string Seg;
			if (PData.Second < 10)
				Seg = "0" + Convert.ToString(PData.Second);
			else
				Seg = Convert.ToString(PData.Second);
			Retorno = "TO_DATE('" + Dia + "/" + Mes + "/" + Ano + " " + Hora + ":" + Minuto + ":" + Seg + "','dd/mm/yyyy HH24:MI:SS')";
			return Retorno;
		}


		/// <summary>
		/// Integer with the current culture's group separators and no decimals: 1234567 gives
		/// 1,234,567 in an English culture and 1.234.567 in Portuguese (Brazil).
		/// </summary>
		public string FormatThousandSeparator(int value)
		{
			return value.ToString("n0");
		}

		/// <summary>
		/// Minutes from inicio to fim, with fractions, negative when fim is earlier; a null inicio
		/// throws InvalidOperationException at .Value.
		/// </summary>
		public double MinutosEntreDatas(DateTime? inicio, DateTime fim)
		{
			TimeSpan span = fim.Subtract(inicio.Value);

			return span.TotalMinutes;
		}

		/// <summary>
		/// True for null, an empty string, whitespace only, or any object whose ToString is blank,
		/// such as DBNull.Value.
		/// </summary>
		public static bool StringEmpty(object valor)
		{
			if (valor == null)
				return true;

			if (valor.ToString().Trim() == "")
				return true;

			return false;
		}

		/// <summary>
		/// Time part as HH:mm:ss on a 24-hour clock; null and DBNull give an empty string, and a
		/// value Convert.ToDateTime cannot read throws.
		/// </summary>
		public string ObjectToTimeAsString(Object PData)
		{
			if (PData == null)
				return "";

			if (PData == DBNull.Value)
				return "";

			String RetStr = Convert.ToDateTime(PData).ToString("HH:mm:ss");

			return RetStr;
		}

		/// <summary>
		/// Chooses the date-time literal builder for the database kind; SQLite gets a quoted
		/// 'yyyy-MM-dd HH:mm:ss' string. An unknown kind returns the text 'Banco inválido', which
		/// then ends up inside the SQL instead of raising an error.
		/// </summary>
		public string DataHoraPSQL(DateTime PData, TTipoBanco TipoBD)
		{
			if (TipoBD == TTipoBanco.ORACLE)
				return DataHoraPDtHrOra(PData);
			if (TipoBD == TTipoBanco.SQLSERVER)
				return DataHoraPDtHrSQL(PData);
			if (TipoBD == TTipoBanco.FIREBIRD)
				return DataHoraPDtHrIB(PData);
			if (TipoBD == TTipoBanco.SQLITE)
				return "'" + PData.ToString("yyyy-MM-dd HH:mm:ss") + "'";

			return "Banco inválido";

		}



		/// <summary>
		/// Parses with an exact format and the invariant culture; null input or any mismatch
		/// returns null instead of throwing.
		/// </summary>
		public DateTime? StringToDate(string data, string formato)
		{
			try
			{
				return DateTime.ParseExact(data, formato, CultureInfo.InvariantCulture);
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Only SQL Server gets a date-only value here; Oracle and Firebird reuse the date-time
		/// builders, so their literal also carries the time. SQLite and unknown kinds return 'Banco
		/// inválido'.
		/// </summary>
		public string DataPDtSQL(DateTime PData, TTipoBanco TipoBD)
		{
			if (TipoBD == TTipoBanco.ORACLE)
				return DataHoraPDtHrOra(PData);
			if (TipoBD == TTipoBanco.SQLSERVER)
				return DataPDtSQL(PData);
			if (TipoBD == TTipoBanco.FIREBIRD)
				return DataHoraPDtHrIB(PData);

			return "Banco inválido";
		}

		/// <summary>
		/// Applies mask to valor after RemoveMascara: each '#' takes the next input character, and
		/// runs of other mask characters are copied just before the input character that follows
		/// them. Example: '12345678901' with '###.###.###-##' gives '123.456.789-01'. Input beyond
		/// the mask is dropped, and literals after the last used '#' are not written, so '123'
		/// gives just '123'.
		/// </summary>
		public string Mascara(string valor, string mask)
		{
			string semMascara = RemoveMascara(valor);
			string retorno = "";
			int posStr = -1;

			foreach (char c in semMascara.ToCharArray())
			{
				// posStr tracks the mask position; it advances both here and inside the literal
				// loop, so one input character can move past several mask positions.
				posStr++;

				if (posStr < mask.Length)
				{
					char mascaraChar = mask[posStr];

					if (mascaraChar != '#')
					{
						bool sair = false;
						// Copies consecutive literal characters until the next '#' or the end of
						// the mask; if the mask ends first, the current input character is still
						// appended after them.
						while (!sair)
						{
							retorno += mascaraChar.ToString();

							posStr++;

							if (posStr >= mask.Length)
							{
								sair = true;
							}
							else
							{

								mascaraChar = mask[posStr];
								if (mascaraChar == '#')
								{
									sair = true;
								}

							}
						}


					}

					retorno += c.ToString();
				}

			}

			return retorno;
		}

		/// <summary>
		/// Validates a CPF after removing the mask: exactly 11 digits, not all equal and not
		/// 12345678909, and both check digits must match. Weights 10 down to 2 on the first nine
		/// digits give the tenth digit, 11 down to 2 on the first ten give the eleventh; a
		/// remainder of 0 or 1 means 0, otherwise 11 minus the remainder. Example: digits 111444777
		/// sum to 162, remainder 8, so the tenth digit must be 3.
		/// </summary>
		public bool CPFValido(string cpf)
		{
			string pcCgc = RemoveMascara(cpf);

			if (pcCgc.Length == 11)
			{
				bool valido = true;

				// Stops at the first digit that differs from the first one; valido stays true only
				// for repeated sequences such as 11111111111.
				for (int i = 1; (i < 11) & valido; i += 1)
					if (pcCgc[i] != pcCgc[0])
						valido = false;

				if (valido || (pcCgc == "12345678909"))
					return false;
				else
				{
					int[] Numeros = new int[11];

					for (int i = 0; i < 11; i++)
					{
						// A non-digit character left after RemoveMascara makes Convert.ToInt32
						// throw rather than return false.
						Numeros[i] = Convert.ToInt32(pcCgc.Substring(i, 1));
					}

					int Soma = 0;
					for (int I = 0; I < 9; I++)
					{
						Soma = Soma + ((10 - I) * Numeros[I]);
					}

					int Resto = Soma % 11;

					if ((Resto == 1) || (Resto == 0))
					{
						if (Numeros[9] != 0)
						{
							return false;
						}
					}
					else if (Numeros[9] != (11 - Resto))
					{
						return false;
					}

					Soma = 0;
					for (int I = 0; I < 10; I++)
					{
						Soma = Soma + ((11 - I) * Numeros[I]);
					}

					Resto = Soma % 11;

					if ((Resto == 1) || (Resto == 0))
					{
						if (Numeros[10] != 0)
						{
							return false;
						}

					}
					else if (Numeros[10] != (11 - Resto))
					{
						return false;
					}

					return true;

				}

			}
			else
				return false;
		}

		/// <summary>
		/// Whole years between the dates, as for an age: the year difference drops by one when fim
		/// has not yet reached inicio's month and day. Example: inicio on month 5 day 20 and fim on
		/// month 5 day 19 thirty years later gives 29. Times of day are ignored.
		/// </summary>
		public int AnosEntreDatas(DateTime inicio, DateTime fim)
		{
			int age = fim.Year - inicio.Year;
			if (inicio.Month == fim.Month)
			{
				if (fim.Day < inicio.Day)
				{
					age--;
				}
			}
			else if (fim.Month < inicio.Month)
			{
				age--;
			}

			return age;
		}

		/// <summary>
		/// Whole days between the dates, truncated toward zero: 1 day and 23 hours gives 1, and a
		/// fim earlier than inicio gives a negative count.
		/// </summary>
		public int DiasEntreDatas(DateTime inicio, DateTime fim)
		{

			TimeSpan difference = fim - inicio;
			int days = difference.Days;

			return days;
		}

		/// <summary>
		/// Today at midnight, local time.
		/// </summary>
		public DateTime DataAtual()
		{
			return DateTime.Now.Date;
		}

		public string dateToString(DateTime data, string formato)
		{
			return data.ToString(formato);
		}


		/// <summary>
		/// Currency text in the current culture with an 'R$ ' or 'U$ ' prefix removed; any other
		/// currency symbol stays in the result.
		/// </summary>
		public string FormatCurrency(double valor)
		{
			return valor.ToString("C").Replace("R$ ", "").Replace("U$ ", "");
		}

		/// <summary>
		/// Builds a resource address: folder, then a prefix chosen by tipo, then id, then .jpg or
		/// .gif by tipoRecurso. Example: folder 'f/', MODELO, id '12' and IMAGEM give
		/// 'f/imagens_modelos_12.jpg'. LINK_YOUTUBE returns the id itself whatever tipo is; an
		/// unknown tipo with IMAGEM gives just '.jpg', and an unknown tipoRecurso gives an empty
		/// string.
		/// </summary>
		public static string MontaUrl(string id, string AmazonS3ExternalFolder, TMontaUrlTipo tipo, TTipoRecurso tipoRecurso)
		{
			string caminhoImagem;
			switch (tipo)
			{
				case TMontaUrlTipo.MODELO:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_modelos_" + id;
					break;
				case TMontaUrlTipo.PROMOCAO:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_app_" + id;
					break;
				case TMontaUrlTipo.ESTOQUE:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_estoque_" + id;
					break;
				case TMontaUrlTipo.LOJA:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_empresa_" + id;
					break;
				case TMontaUrlTipo.CATALOGO:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_catalogo_" + id;
					break;
				case TMontaUrlTipo.PERFIL:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_perfil_" + id;
					break;
				case TMontaUrlTipo.USUARIO:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_usuario_" + id;
					break;
				case TMontaUrlTipo.DIVERSA:
					caminhoImagem = AmazonS3ExternalFolder + "imagens_diversa_" + id;
					break;
				default:
					caminhoImagem = "";
					break;
			}

			switch (tipoRecurso)
			{
				case TTipoRecurso.IMAGEM:
					return caminhoImagem + ".jpg";
				case TTipoRecurso.GIF:
					return caminhoImagem + ".gif";
				case TTipoRecurso.LINK_YOUTUBE:
					return id;
				default:
					return "";
			}
		}

		public bool EmailValido(string email)
		{
			if (StringEmpty(email))
				return false;

			email = email.Trim();

			if (!email.Contains("@"))
				return false;

			if (email.Contains("@."))
				return false;

			if (email.Contains(".."))
				return false;

			// ix is the first '@'; a second '@' anywhere after it fails the check.
			int ix = email.IndexOf('@');
			string seg = email.Substring(ix + 1);

			if (seg.Contains("@"))
				return false;

			if (email.Contains(" "))
				return false;

			string itemUrl = email.Substring(email.IndexOf("@") + 1);
			if (itemUrl.IndexOf(".") < 0)
				return false;

			return true;
		}

		/// <summary>
		/// First entry that is not null or blank, else an empty string.
		/// </summary>
		public string Coalesce(string[] valores)
		{
			foreach (string s in valores)
			{
				if (!StringEmpty(s))
				{
					return s;
				}
			}

			return "";
		}

		/// <summary>
		/// Like Coalesce, but returns DBNull.Value when every entry is blank, so the result can be
		/// stored straight into a DataRow.
		/// </summary>
		public object CoalesceDB(string[] valores)
		{
			foreach (string s in valores)
			{
				if (!StringEmpty(s))
				{
					return s;
				}
			}

			return DBNull.Value;
		}

		/// <summary>
		/// Validates a CNPJ after removing the mask: 14 characters, not one digit repeated, and
		/// both check digits right. Weights run 2 to 9 from the right and then start again at 2, so
		/// the first twelve digits get 5,4,3,2,9,8,7,6,5,4,3,2 and the first thirteen get
		/// 6,5,4,3,2,9,8,7,6,5,4,3,2. A remainder of 0 or 1 gives 0, otherwise 11 minus the
		/// remainder.
		/// </summary>
		public bool CNPJValido(string CNPJ)
		{
			CNPJ = RemoveMascara(CNPJ);

			if (CNPJ.Equals("00000000000000") ||
				 CNPJ.Equals("11111111111111") ||
				 CNPJ.Equals("22222222222222") ||
				 CNPJ.Equals("33333333333333") ||
				 CNPJ.Equals("44444444444444") ||
				 CNPJ.Equals("55555555555555") ||
				 CNPJ.Equals("66666666666666") ||
				 CNPJ.Equals("77777777777777") ||
				 CNPJ.Equals("88888888888888") ||
				 CNPJ.Equals("99999999999999") ||
				 (CNPJ.Length != 14))
				return (false);

			try
			{
				char digito1, digito2;
				int soma = 0;
				int resto;
				int i, multiplicador, digito;
				multiplicador = 2;
				for (i = 11; i >= 0; i--)
				{
					// Subtracting '0' gives the digit value; a non-digit yields some other number
					// rather than an exception, and the comparison with the check digits then
					// decides.
					digito = CNPJ[i] - '0';
					soma += digito * multiplicador;
					multiplicador++;
					if (multiplicador == 10)
						multiplicador = 2;
				}
				resto = soma % 11;
				if (resto == 0 || resto == 1)
					digito1 = '0';
				else
					digito1 = (char)((11 - resto) + '0');
				soma = 0;
				multiplicador = 2;

				for (i = 12; i >= 0; i--)
				{
					digito = CNPJ[i] - '0';
					soma += digito * multiplicador;
					multiplicador++;
					if (multiplicador == 10)
						multiplicador = 2;
				}

				resto = soma % 11;
				if (resto == 0 || resto == 1)
					digito2 = '0';
				else
					digito2 = (char)((11 - resto) + '0');

				// The check digits are compared as characters, which is why they were built above
				// by adding their value to '0'.
				if (digito1 == CNPJ[12] && digito2 == CNPJ[13])
					return true;
				return false;

			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Column value as text, with DBNull as an empty string; an unknown column name throws.
		/// </summary>
		public string RowToString(DataRow row, string NomeColuna)
		{
			if (row[NomeColuna] == DBNull.Value)
				return "";
			else
				return row[NomeColuna].ToString();
		}

		/// <summary>
		/// Full weekday name in the current culture.
		/// </summary>
		public string DataParaDiaSemanaString(DateTime data)
		{
			return data.ToString("dddd");
		}

		/// <summary>
		/// Negative when data1 is earlier, zero when equal and positive when later; DateTime.Kind
		/// is not taken into account.
		/// </summary>
		public int CompareDateTime(DateTime data1, DateTime data2)
		{
			return data1.CompareTo(data2);
		}

		public DateTime AddMinutes(DateTime data, int Minutes)
		{
			return data.AddMinutes(Minutes);
		}

		/// <summary>
		/// Formats a mobile number as (DD) NNNNN-NNNN. Seven-digit numbers get '99' prepended and
		/// eight-digit numbers '9', so both reach nine digits. A blank part, a DDD not 2 characters
		/// long or a number still not 9 long returns ddd and telefone joined as they are. Example:
		/// '11' and '12345678' give '(11) 91234-5678'.
		/// </summary>
		public string FormataCelular(string ddd, string telefone)
		{
			if (Utils.StringEmpty(ddd))
				return ddd + telefone;

			if (Utils.StringEmpty(telefone))
				return ddd + telefone;

			if (telefone.Length == 7)
				telefone = "99" + telefone;

			if (telefone.Length == 8)
				telefone = "9" + telefone;


			if (ddd.Length != 2)
				return ddd + telefone;

			if (telefone.Length != 9)
				return ddd + telefone;

			return "(" + ddd + ") " + telefone.Substring(0, 5) + "-" + telefone.Substring(5, 4);
		}

		/// <summary>
		/// Inserts a hyphen after the third character of a 7-character plate, so 'ABC1234' becomes
		/// 'ABC-1234'; other lengths and null come back unchanged.
		/// </summary>
		public string FormataPlaca(string placa)
		{
			if (placa != null)
			{
				if (placa.Length == 7)
				{
					placa = placa.Substring(0, 3) + "-" + placa.Substring(3, 4);
				}
			}

			return placa;
		}

		/// <summary>
		/// Left-pads with zeros to 11 characters and formats as 000.000.000-00: '1234567890' gives
		/// '012.345.678-90'. Null and empty come back as they are; more than 11 characters makes
		/// the padding count negative and throws.
		/// </summary>
		public string FormataCPF(string cpf)
		{
			if (cpf != null)
			{
				if (cpf.Length > 0)
				{
					cpf = new string('0', 11 - cpf.Length) + cpf;
					cpf = cpf.Substring(0, 3) + "." + cpf.Substring(3, 3) + "." + cpf.Substring(6, 3) + "-" + cpf.Substring(9, 2);
				}
			}

			return cpf;
		}

		/// <summary>
		/// Scales a height to the page width minus a margin, keeping the aspect ratio: largura
		/// 1000, altura 500, page width 360 and margin 20 give 500 * 340 / 1000 = 170. page.Width
		/// is a double, so this is not integer division, and largura 0 gives infinity or NaN
		/// instead of throwing.
		/// </summary>
		public double CalculaAlturaAjustada(int largura, int altura, int marginLargura)
		{
			double res = (altura * (page.Width - marginLargura)) / largura;

			return res;
		}

		public static void AlteraCorStatusWhite()
		{
		}


		public static void AlteraCorStatusBlack()
		{
		}


		/// <summary>
		/// Builds the client query by concatenating the id; IdCliente.ToString uses the current
		/// culture, so a fractional id would carry that culture's decimal separator.
		/// </summary>
		public string MontaSelectFatCliente(double IdCliente)
		{
			string Retorno = "select ID, NOME, TEL_CELULAR, CPF_CNPJ, DTA_NASCIMENTO, E_MAIL, ID_EMPRESA_PREFERENCIA, " +
							" ID_CATEGORIA, DTA_VENCIMENTO_HABILITACAO, ID_ARQUIVO_FOTO, DTA_ULTIMA_ATUALIZACAO " +
							"  from FAT_CLIENTE " +
							" where ID = " + IdCliente.ToString();


			return Retorno;

		}


		public string MontaSelectGerUsuario(double IdUsuario)
		{
			string Retorno = "select ID, NOME, ID_ARQUIVO_FOTO, SILENCIAR_FORA_EXPEDIENTE "+
							"  from GER_USUARIO " +
							" where ID = " + IdUsuario.ToString();


			return Retorno;

		}

		/// <summary>
		/// Same day at 23:59:59 with zero milliseconds, so a time later within that last second
		/// compares as after it.
		/// </summary>
		public DateTime EndOfDate(DateTime date)
		{
			return new DateTime(date.Year, date.Month, date.Day, 23, 59, 59);
		}

		/// <summary>
		/// First day of the month at midnight.
		/// </summary>
		public DateTime BeginOfMonth(DateTime date)
		{
			return new DateTime(date.Year, date.Month, 1);
		}

		/// <summary>
		/// Sunday-based week start at midnight: (7 + day - Sunday) % 7 is the number of days to go
		/// back. Example: a Wednesday (value 3) goes back 3 days; a Sunday goes back 0.
		/// </summary>
		public DateTime StartOfWeek(DateTime date)
		{
			DayOfWeek diaSemana = DayOfWeek.Sunday;

			int diff = (7 + (date.DayOfWeek - diaSemana)) % 7;

			return date.AddDays(-1 * diff).Date;
		}

		/// <summary>
		/// Text before the first space, or the whole value when it has none; a null value throws.
		/// </summary>
		public string PrimeiraPalavra(string Valor)
		{
			if (Valor.IndexOf(" ", StringComparison.Ordinal) < 0)
				return Valor;
			else
				return Valor.Substring(0, Valor.IndexOf(" ", StringComparison.Ordinal));


		}

		/// <summary>
		/// First character upper-cased and the rest lower-cased, so 'mARIA' gives 'Maria'. Null,
		/// empty and blank values come back unchanged.
		/// </summary>
		public string PrimeiraLetraMaiuscula(string valor)
		{

			if (StringEmpty(valor))
			{
				return valor;
			}
			else
			{
				if (valor.Length == 1)
				{
					return valor.ToUpperInvariant();
				}

				char primeiraLetra = valor.First();

				return primeiraLetra.ToString().ToUpperInvariant() + valor.ToLowerInvariant().Substring(1);
			}

		}

		/// <summary>
		/// Title-cases each word: lower-cases everything, splits on single spaces and drops empty
		/// pieces, so runs of spaces collapse to one and outer spaces vanish. Example: '  joÃO   da
		/// silva ' gives 'João Da Silva'. Tabs inside a word are not treated as separators.
		/// </summary>
		public string PrimeiraLetraPalavraMaiuscula(string texto)
		{
			if (StringEmpty(texto))
			{
				return texto;
			}

			texto = texto.ToLowerInvariant();

			var palavras = texto.Split(' ');

			StringBuilder newText = new StringBuilder();
			foreach (String palavra in palavras)
			{
				if (!StringEmpty(palavra))
				{
					string primeiraPalavra = palavra.Substring(0, 1).ToUpperInvariant();

					if (palavra.Length > 1)
					{
						primeiraPalavra = primeiraPalavra + palavra.Substring(1);
					}

					newText.Append(primeiraPalavra + " ");
				}
			}

			return newText.ToString().Trim();


		}


		/// <summary>
		/// Null-aware equality: two nulls are equal, a single null is not, otherwise a.Equals(b)
		/// decides, so boxed values of different numeric types such as 1 and 1L are not equal.
		/// </summary>
		public bool IsEqual(object a, object b)
		{
			if (a == null && b != null)
				return false;
			if (a != null && b == null)
				return false;
			if (a == null && b == null)
				return true;

			return a.Equals(b);
		}

		/// <summary>
		/// Builds a WHERE fragment matching several composite keys. valores is a comma list; each
		/// item holds the key parts separated by '.', matched in order to Campos. Example: Campos
		/// {EMPRESA, ID} and '1.10,2.20' give '((EMPRESA = 1 and ID = 10 ) or ( EMPRESA = 2 and ID
		/// = 20))'. With apenasUmRegistro only the first item is used, giving '((EMPRESA = 1 and ID
		/// = 10))'. Values are inserted unquoted.
		/// </summary>
		public string MontaSqlComposta(string[] Campos, string valores, bool apenasUmRegistro = false)
		{
			string sql;

			List<string> itens = new List<string>(valores.Split(','));

			if (itens.Count > 0)
			{
				sql = "((";
				for (int i = 0; i < itens.Count; i++)
				{
					String item = itens[i];

					for (int x = 0; x < Campos.Length; x++)
					{
						// When an item has fewer parts than Campos, pos becomes -1 and
						// Substring(0) keeps the last part, so it is reused for the remaining
						// fields: '5' with two fields gives 'EMPRESA = 5 and ID = 5'.
						int pos = item.IndexOf(".");
						string valor;

						if (pos == -1)
						{
							valor = item;
						}
						else
						{
							valor = item.Substring(0, pos);
						}

						item = item.Substring(pos + 1);

						sql += Campos[x] + " = " + valor;

						if ((x + 1) != Campos.Length)
						{
							sql += " and ";
						}
					}

					if (apenasUmRegistro)
					{
						sql += ")";
						break;
					}
					else
					{
						if ((i + 1) != itens.Count)
						{
							sql += " ) or ( ";
						}
						else
						{
							sql += ")";
						}
					}

				}
			}
			else
			{
				sql = "";
			}

			if (sql.Length > 0)
			{
				sql += ")";
			}

			return sql;
		}

		/// <summary>
		/// 'O' gives Oracle and 'F' Firebird; anything else, empty and null included, gives SQL
		/// Server, so SQLite is never returned.
		/// </summary>
		public TTipoBanco TipoBanco(string Tipo)
		{
			TTipoBanco Ret = TTipoBanco.SQLSERVER;

			if (Tipo == "O")
			{
				Ret = TTipoBanco.ORACLE;
			}

			if (Tipo == "F")
			{
				Ret = TTipoBanco.FIREBIRD;
			}

			return Ret;
		}

		/// <summary>
		/// Returns an error text, or an empty string when the range is acceptable. The day count
		/// comes from DiasEntreDatas, so partial days are not counted: a range of maximoDias days
		/// plus 23 hours passes.
		/// </summary>
		public string AnalisaDatas(DateTime data1, DateTime data2, int maximoDias)
		{
			if (data1 > data2)
			{
				return "Data inicial não pode ser maior que a data final de busca.";
			}
			else
			{
				if (DiasEntreDatas(data1, data2) > maximoDias)
				{
					return "Período máximo de busca é de 60 dias.";
				}
				else
				{
					return "";
				}
			}
		}

		/// <summary>
		/// Maps a delivery step to the title and icon file shown for it. MOVENT_DESPACHANTE_OK
		/// alone depends on novoUsado: 'N' gives the registered title and any other value the
		/// transferred one, and a null novoUsado throws only in that case. Values not listed return
		/// an empty TMovimentoEntregaDet.
		/// </summary>
		public TMovimentoEntregaDet getMovimentoEntregaDet(TTipoMovimentoEntrega tipoMovimento, string novoUsado)
		{
			TMovimentoEntregaDet retorno = new TMovimentoEntregaDet();

			switch (tipoMovimento)
			{
				case TTipoMovimentoEntrega.MOVENT_ACESSORIO_AGE:
					{
						retorno.Titulo = "Acessórios Agendado";
						retorno.ImagemUrl = "ic_acessorios_en.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ACESSORIO_NA:
					{
						retorno.Titulo = "Sem Acessórios";
						retorno.ImagemUrl = "ic_acessorios_na.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ACESSORIO_OK:
					{
						retorno.Titulo = "Acessórios Instalados";
						retorno.ImagemUrl = "ic_acessorios_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ACESSORIO_NOK:
					{
						retorno.Titulo = "Acessórios Pendente";
						retorno.ImagemUrl = "ic_acessorios_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_AGENDA_EXCLUIDO:
					{
						retorno.Titulo = "Agendamento Excluído";
						retorno.ImagemUrl = "ic_agenda_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_AGENDA_OK:
					{
						retorno.Titulo = "Entrega Agendada";
						retorno.ImagemUrl = "ic_agenda_ok.png";
						break;
					}

				// Same title and icon as MOVENT_AGENDA_EXCLUIDO.
				case TTipoMovimentoEntrega.MOVENT_AGENDA_NOK:
					{
						retorno.Titulo = "Agendamento Excluído";
						retorno.ImagemUrl = "ic_agenda_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_AGENDA_REAGENDADO:
					{
						retorno.Titulo = "Entrega Reagendada";
						retorno.ImagemUrl = "ic_agenda_transfer.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ATENCAO_OK:
					{
						retorno.Titulo = "Veículo Regular";
						retorno.ImagemUrl = "ic_check_round_white.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ATENCAO_NOK:
					{
						retorno.Titulo = "Veículo em Atenção";
						retorno.ImagemUrl = "ic_warning.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_DESPACHANTE_NA:
					{
						retorno.Titulo = "Sem Despachante";
						retorno.ImagemUrl = "ic_placa_na.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_DESPACHANTE_AGE:
					{
						retorno.Titulo = "Documento Encaminhado";
						retorno.ImagemUrl = "ic_placa_age.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_DESPACHANTE_OK:
					{
						if (novoUsado.Equals("N"))
						{
							retorno.Titulo = "Documento Registrado";
						}
						else
						{
							retorno.Titulo = "Documento Transferido";
						}

						retorno.ImagemUrl = "ic_placa_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_DESPACHANTE_NOK:
					{
						retorno.Titulo = "Despachante Pendente";
						retorno.ImagemUrl = "ic_placa_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_DESPACHANTE_EMP:
					{
						retorno.Titulo = "Veículo Emplacado";
						retorno.ImagemUrl = "ic_placa_emp.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ENTREGA_OK:
					{
						retorno.Titulo = "Entrega Realizada";
						retorno.ImagemUrl = "ic_carkey_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_ENTREGA_NOK:
					{
						retorno.Titulo = "";
						retorno.ImagemUrl = "ic_carkey_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_FINANCEIRO_OK:
					{
						retorno.Titulo = "Financeiro Aprovado";
						retorno.ImagemUrl = "ic_money_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_FINANCEIRO_NOK:
					{
						retorno.Titulo = "Financeiro Pendente";
						retorno.ImagemUrl = "ic_money_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_FINANCEIRO_AGE:
					{
						retorno.Titulo = "";
						retorno.ImagemUrl = ".png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_FINANCEIRO_REPROVADO:
					{
						retorno.Titulo = "";
						retorno.ImagemUrl = ".png";
						break;
					}


				case TTipoMovimentoEntrega.MOVENT_LAVAGEM_OK:
					{
						retorno.Titulo = "Veículo Lavado";
						retorno.ImagemUrl = "ic_car_wash_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_LAVAGEM_NOK:
					{
						retorno.Titulo = "Lavagem Pendente";
						retorno.ImagemUrl = "ic_car_wash_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_LOCALIZACAO:
					{
						retorno.Titulo = "Atualizar Localização";
						retorno.ImagemUrl = "ic_location_yellow.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_REVISAO_NA:
					{
						retorno.Titulo = "Sem Revisão";
						retorno.ImagemUrl = "ic_revisao_na.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_REVISAO_OK:
					{
						retorno.Titulo = "Revisão Realizada";
						retorno.ImagemUrl = "ic_revisao_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_REVISAO_NOK:
					{
						retorno.Titulo = "Revisão Pendente";
						retorno.ImagemUrl = "ic_revisao_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SEGURO_AGE:
					{
						retorno.Titulo = "Negociando Seguro";
						retorno.ImagemUrl = "ic_seguro_en.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SEGURO_NA:
					{
						retorno.Titulo = "Sem Seguro";
						retorno.ImagemUrl = "ic_seguro_na.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SEGURO_OK:
					{
						retorno.Titulo = "Seguro Validado";
						retorno.ImagemUrl = "ic_seguro_ok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SEGURO_NOK:
					{
						retorno.Titulo = "Seguro Pendente";
						retorno.ImagemUrl = "ic_seguro_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SOFTWARE_NA:
					{
						retorno.Titulo = "Software Não Aplicável";
						retorno.ImagemUrl = "ic_onstar_na.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SOFTWARE_AGE:
					{
						retorno.Titulo = "";
						retorno.ImagemUrl = ".png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SOFTWARE_NOK:
					{
						retorno.Titulo = "OnStar Pendente";
						retorno.ImagemUrl = "ic_onstar_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_SOFTWARE_OK:
					{
						retorno.Titulo = "OnStar Registrado";
						retorno.ImagemUrl = "ic_onstar_ok.png";
						break;
					}


				case TTipoMovimentoEntrega.MOVENT_PRONTO_NOK:
					{
						retorno.Titulo = "Horário Previsto";
						retorno.ImagemUrl = "ic_clock_nok.png";
						break;
					}

				case TTipoMovimentoEntrega.MOVENT_PRONTO_OK:
					{
						retorno.Titulo = "Horário Confirmado";
						retorno.ImagemUrl = "ic_clock_ok.png";
						break;
					}
			}

			return retorno;
		}

		/// <summary>
		/// Chooses how many installments to offer: starts from parcelas (0 counts as 1) and, while
		/// the amount per installment of total + totalOutrasSol is below valorMinimo, lowers the
		/// count by one, stopping at 1. The returned ValorParcela is then recomputed from total
		/// alone. Example: 10 installments, total 900, others 100, minimum 150: 1000/10 = 100 is
		/// too low; 9, 8 and 7 give 111.1, 125 and 142.9; 6 gives 166.7 and stops. The result is 6
		/// installments of 900/6 = 150.
		/// </summary>
		public TParcela BuscaDadosParcela(int parcelas, double total, double valorMinimo, double totalOutrasSol)
		{
			TParcela retorno = new TParcela();

			if (parcelas == 0)
			{
				parcelas = 1;
			}

			retorno.Quantidade = parcelas;
			retorno.ValorParcela = (total + totalOutrasSol) / retorno.Quantidade;

			if (retorno.ValorParcela < valorMinimo)
			{
				if (retorno.Quantidade > 1)
				{
					int tentativa = retorno.Quantidade;

					while (tentativa > 1)
					{
						tentativa--;

						retorno.Quantidade = tentativa;
						retorno.ValorParcela = (total + totalOutrasSol) / retorno.Quantidade;

						if (retorno.ValorParcela >= valorMinimo)
						{
							break;
						}
					}
				}
			}

			retorno.ValorParcela = total / retorno.Quantidade;

			return retorno;

		}

		/// <summary>
		/// Opens a WhatsApp chat link: the mask is stripped, +55 is prefixed, and the message, when
		/// given, is URL-escaped into the text parameter. A number that is blank before or after
		/// stripping shows a short toast instead.
		/// </summary>
		public void ChamarWhats(string numero, string mensagem)
		{
			if (Utils.StringEmpty(numero))
			{
				this.MensagemToast("Telefone não informado", true);
				return;
			}

			numero = RemoveMascara(numero);

			if (Utils.StringEmpty(numero))
			{
				this.MensagemToast("Telefone não informado", true);
				return;
			}

			// The prefix is added unconditionally, so a number that already starts with 55 gets it
			// twice.
			numero = "+55" + numero;


			string url = "https://api.whatsapp.com/send?phone=" + numero;

			if (!Utils.StringEmpty(mensagem))
			{
				url = url + "&text=" + Uri.EscapeDataString(mensagem);
			}

			Device.OpenUri(new Uri(url));
		}

		/// <summary>
		/// Opens the dialer with a tel: URI built from what is left after RemoveMascara.
		/// </summary>
		public void Discar(string numero)
		{
			if (Utils.StringEmpty(numero))
			{
				this.MensagemToast("Telefone não informado", true);
				return;
			}

			numero = RemoveMascara(numero);

			if (Utils.StringEmpty(numero))
			{
				this.MensagemToast("Telefone não informado", true);
				return;
			}

			Device.OpenUri(new Uri("tel:" + numero)); 
		}

		/// <summary>
		/// Removes the first page in the navigation stack whose runtime class name equals page;
		/// returning right after RemovePage keeps the loop from going on over the stack it just
		/// changed. When no page matches, nothing happens.
		/// </summary>
		public void RemovePageFromStack(string page)
		{
			foreach (Xamarin.Forms.Page t in Xamarin.Forms.Application.Current.MainPage.Navigation.NavigationStack)
			{
				if (t.GetType().Name == page)
				{
					Xamarin.Forms.Application.Current.MainPage.Navigation.RemovePage(t);
					return;
				}
			}


			return;
		}

		/// <summary>
		/// Pascal-style substring: posicaoInicial is 1-based and length is clamped to what is left.
		/// Example: Copy('ABCDEF', 2, 3) gives 'BCD' and Copy('ABCDEF', 5, 10) gives 'EF'. Blank
		/// text or a length of 0 or less gives ''; a start of 0, or more than one past the end,
		/// makes Substring throw.
		/// </summary>
		public string Copy(string texto, int posicaoInicial, int length)
		{
			if (Utils.StringEmpty(texto))
				return "";

			if (length <= 0)
				return ""; 

			int init = posicaoInicial - 1;

			if (posicaoInicial + length > texto.Length)
			{
				length = texto.Length - posicaoInicial + 1;
			}

			return texto.Substring(init, length);

		}

		public int Length(string texto)
		{
			return texto.Length;
		}

		/// <summary>
		/// 1-based position of the first occurrence, 0 when absent, as Pascal's Pos; the argument
		/// order is part first, then whole text. IndexOf(string) compares using the current
		/// culture, and an empty part gives 1.
		/// </summary>
		public int Pos(string parteTexto, string textoCompleto)
		{
			return textoCompleto.IndexOf(parteTexto) + 1;
		}

		/// <summary>
		/// Culture-independent upper case, so Pos comparisons against upper-case keywords behave
		/// the same on every device.
		/// </summary>
		public string UpperCase(string texto)
		{
			return texto.ToUpperInvariant();
		}

		/// <summary>
		/// Reverses UTF-16 code units, so a character outside the basic plane comes out as a broken
		/// surrogate pair.
		/// </summary>
		public string ReverseString(string texto)
		{
			return new string(texto.Reverse().ToArray());
		}

		/// <summary>
		/// Replaces every occurrence. With ignoreCase the search text is regex-escaped and each '$'
		/// in the replacement is doubled, so both are treated literally.
		/// </summary>
		public string StringReplace(string textoOriginal, string textoAntigo, string textoNovo, bool ignoreCase)
		{
			if (ignoreCase)
			{
				return Regex.Replace(textoOriginal, Regex.Escape(textoAntigo), textoNovo.Replace("$", "$$"), RegexOptions.IgnoreCase);
			}
			else
			{
				return textoOriginal.Replace(textoAntigo, textoNovo);
			}
		}

		public string Trim(string texto)
		{
			return texto.Trim();
		}

		public string IntToStr(int numero)
		{
			return numero.ToString();
		}

		/// <summary>
		/// Builds a select-list expression that takes the item's price from the price table
		/// configured for revenda iPfRevenda and falls back to the item's own column. sPfTabela is
		/// both the PEC_PARAMETRO column naming the price table and the output alias. Example:
		/// ('PRECO_GARANTIA', 'I', 1) gives ' coalesce((select PRECO from PEC_TABELA_PRECO_ITEM ZZY
		/// ... and PPZ.PRECO_GARANTIA = ZZY.TABELA) where ZZY.EMPRESA = I.EMPRESA and
		/// ZZY.ITEM_ESTOQUE = I.ITEM_ESTOQUE),I.PRECO_GARANTIA) PRECO_GARANTIA'.
		/// </summary>
		public string GeraSQLTabelaPreco(string sPfTabela, string sPfAlias, int iPfRevenda)
		{
			if (!Utils.StringEmpty(sPfAlias))
			{
				sPfAlias += ".";
			}
			else
			{
				// Without an alias, the item table's own name qualifies the columns.
				sPfAlias = "PEC_ITEM_ESTOQUE.";
			}

			return " coalesce((select PRECO" +
				  "            from PEC_TABELA_PRECO_ITEM ZZY" +
				  "                 inner join PEC_PARAMETRO PPZ on" +
				  "                           (PPZ.EMPRESA = ZZY.EMPRESA" +
				  "                        and PPZ.REVENDA = " + IntToStr(iPfRevenda) +
				  "                        and PPZ." + sPfTabela + " = ZZY.TABELA)" +

				  "           where ZZY.EMPRESA      = " + sPfAlias + "EMPRESA" +
				  "             and ZZY.ITEM_ESTOQUE = " + sPfAlias + "ITEM_ESTOQUE)," + sPfAlias + sPfTabela +
			") " + sPfTabela;
		}

		/// <summary>
		/// Rewrites a query on PEC_ITEM_ESTOQUE so its four price columns (PRECO_PUBLICO_ATUAL,
		/// PRECO_GARANTIA, PRECO_ALTERNATIVO, PRECO_A_VISTA) come from GeraSQLTabelaPreco. A
		/// trailing GROUP BY is cut off first and added back at the end. Each replaced column gets
		/// an XXX marker so a later step can tell whether the query already gave it an alias.
		/// Queries that already join PEC_TABELA_PRECO_ITEM as PTP or ZZY are left alone, which also
		/// keeps a second call from rewriting its own output.
		/// </summary>
		public string VerificaTabelaPreco(string sPfTexto, int iPfRevenda, bool bPfInicializa)
		{
			string sPfAlias = "";
			string sPfCampos = "";
			string sPfComando = "";

			// Searching the reversed, upper-cased text for 'YB PUORG ' finds the last ' GROUP BY'
			// of the original. With L the length and p that 1-based position, the clause's leading
			// space sits at L - p - 7: sPfTexto keeps everything through that space and sPfComando
			// starts at the G.
			if (ReverseString(sPfTexto).ToUpperInvariant().IndexOf("YB PUORG ") >= 0)
			{
				sPfComando = Copy(sPfTexto, Length(sPfTexto) - Pos("YB PUORG ", UpperCase(ReverseString(sPfTexto))) - 6, Length(sPfTexto));
				sPfTexto = Copy(sPfTexto, 1, Length(sPfTexto) - Pos("YB PUORG ", UpperCase(ReverseString(sPfTexto))) - 7);
			}

			// '|' binds tighter than '&&', so this reads: contains ' PEC_ITEM_ESTOQUE', and
			// (contains no ':' or bPfInicializa is set), and has neither price-table join. Without
			// bPfInicializa, a ':' anywhere blocks the rewrite.
			if (Pos(" PEC_ITEM_ESTOQUE", sPfTexto) > 0 && Pos(":", sPfTexto) == 0 | bPfInicializa
			&& Pos(" PEC_TABELA_PRECO_ITEM PTP ", sPfTexto) == 0
			&& Pos(" PEC_TABELA_PRECO_ITEM ZZY ", sPfTexto) == 0)
			{
				// Tabs and line breaks become spaces so that the space-delimited patterns below
				// can match.
				sPfTexto = StringReplace(sPfTexto, "\t", " ", false);
				sPfTexto = StringReplace(sPfTexto, Environment.NewLine, " ", false);

				// Collapses runs of spaces before the price names; repeated passes are needed
				// because each replace removes only one space per run, so four spaces take three
				// passes.
				while (Pos("  PRECO_PUBLICO_ATUAL", UpperCase(sPfTexto)) > 0
							 || Pos("  PRECO_GARANTIA ", UpperCase(sPfTexto)) > 0
							 || Pos("  PRECO_ALTERNATIVO ", UpperCase(sPfTexto)) > 0
							 || Pos("  PRECO_A_VISTA ", UpperCase(sPfTexto)) > 0)
				{
					sPfTexto = StringReplace(sPfTexto, "  PRECO_PUBLICO_ATUAL", " PRECO_PUBLICO_ATUAL", true);
					sPfTexto = StringReplace(sPfTexto, "  PRECO_GARANTIA", " PRECO_GARANTIA", true);
					sPfTexto = StringReplace(sPfTexto, "  PRECO_ALTERNATIVO", " PRECO_ALTERNATIVO", true);
					sPfTexto = StringReplace(sPfTexto, "  PRECO_A_VISTA", " PRECO_A_VISTA", true);
				}

				// Ensures a space after ')', so an alias written right after a closing parenthesis
				// takes the form ') PRICE_NAME'.
				sPfTexto = StringReplace(sPfTexto, ")PRECO_PUBLICO_ATUAL", ") PRECO_PUBLICO_ATUAL", true);
				sPfTexto = StringReplace(sPfTexto, ")PRECO_GARANTIA", ") PRECO_GARANTIA", true);
				sPfTexto = StringReplace(sPfTexto, ")PRECO_ALTERNATIVO", ") PRECO_ALTERNATIVO", true);
				sPfTexto = StringReplace(sPfTexto, ")PRECO_A_VISTA", ") PRECO_A_VISTA", true);

				// ') PRICE_NAME' is an alias already given to a parenthesised expression; '$$$'
				// hides it from the replacements below and is removed again at the end.
				sPfTexto = StringReplace(sPfTexto, ") PRECO_PUBLICO_ATUAL", ") $$$PRECO_PUBLICO_ATUAL", true);
				sPfTexto = StringReplace(sPfTexto, ") PRECO_GARANTIA", ") $$$PRECO_GARANTIA", true);
				sPfTexto = StringReplace(sPfTexto, ") PRECO_ALTERNATIVO", ") $$$PRECO_ALTERNATIVO", true);
				sPfTexto = StringReplace(sPfTexto, ") PRECO_A_VISTA", ") $$$PRECO_A_VISTA", true);

				// Qualified form: the alias is read from the up to four characters before the dot,
				// then leading characters are dropped while a space or '(' remains. Example: in
				// 'select I.PRECO_PUBLICO_ATUAL' the four characters are 'ct I', which shrink to
				// 'I'. Longer aliases are cut to their last four characters.
				if (Pos(".PRECO_PUBLICO_ATUAL", sPfTexto) > 0)
				{
					sPfAlias = Trim(Copy(sPfTexto, Pos(".PRECO_PUBLICO_ATUAL", sPfTexto) - 4, 4));
					while (Pos(" ", sPfAlias) > 0 || Pos("(", sPfAlias) > 0)
						sPfAlias = Copy(sPfAlias, 2, Length(sPfAlias));

					// The generated expression ends in ' PRECO_PUBLICO_ATUAL' and gets XXX
					// appended, leaving ' PRECO_PUBLICO_ATUALXXX' as the marker the next block
					// looks for.
					sPfTexto = StringReplace(sPfTexto, sPfAlias + ".PRECO_PUBLICO_ATUAL", GeraSQLTabelaPreco("PRECO_PUBLICO_ATUAL", sPfAlias, iPfRevenda) + "XXX", true);
				}


				// sPfCampos is the text after the marker; 23 is the marker's length with its
				// leading space. When it starts with PRECO_PUBLICO_ATUAL, the query gave the
				// qualified column its own alias, and the unqualified pass below is skipped.
				sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_PUBLICO_ATUALXXX", sPfTexto) + 23, 100));
				if ((Pos(" PRECO_PUBLICO_ATUAL ", sPfTexto) > 0
				|| Pos(" PRECO_PUBLICO_ATUAL,", sPfTexto) > 0)
				&& Copy(sPfCampos, 1, 19) != "PRECO_PUBLICO_ATUAL")
				{
					// Unqualified column: an empty alias makes GeraSQLTabelaPreco qualify with
					// PEC_ITEM_ESTOQUE.
					sPfAlias = "";

					sPfTexto = StringReplace(sPfTexto, " PRECO_PUBLICO_ATUAL ", GeraSQLTabelaPreco("PRECO_PUBLICO_ATUAL", sPfAlias, iPfRevenda) + "XXX ", true);
					sPfTexto = StringReplace(sPfTexto, " PRECO_PUBLICO_ATUAL,", GeraSQLTabelaPreco("PRECO_PUBLICO_ATUAL", sPfAlias, iPfRevenda) + "XXX,", true);

					// Resolves the markers: before ',' or FROM the expression keeps its own alias
					// (the marker becomes PRECO_PUBLICO_ATUAL); otherwise the query supplies an
					// alias next, so the generated alias and marker are removed. StringReplace
					// changes every marker at once, so the loop ends after its first decision.
					while (Pos(" PRECO_PUBLICO_ATUALXXX", sPfTexto) > 0)
					{
						sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_PUBLICO_ATUALXXX", sPfTexto) + 23, 30));
						if (Copy(sPfCampos, 1, 1) == "," || Copy(UpperCase(sPfCampos), 1, 4) == "FROM")
							sPfTexto = StringReplace(sPfTexto, "PRECO_PUBLICO_ATUALXXX", "PRECO_PUBLICO_ATUAL", true);
						else
							sPfTexto = StringReplace(sPfTexto, "PRECO_PUBLICO_ATUALXXX", "", true);
					}
				}


				// Same steps for PRECO_GARANTIA, except that the qualified form is replaced only
				// when followed by a space or a comma; 18 is this marker's length.
				if (Pos(".PRECO_GARANTIA", sPfTexto) > 0)
				{
					sPfAlias = Trim(Copy(sPfTexto, Pos(".PRECO_GARANTIA", sPfTexto) - 4, 4));
					while (Pos(" ", sPfAlias) > 0 || Pos("(", sPfAlias) > 0)
						sPfAlias = Copy(sPfAlias, 2, Length(sPfAlias));

					sPfTexto = StringReplace(sPfTexto, sPfAlias + ".PRECO_GARANTIA ", GeraSQLTabelaPreco("PRECO_GARANTIA", sPfAlias, iPfRevenda) + "XXX ", true);
					sPfTexto = StringReplace(sPfTexto, sPfAlias + ".PRECO_GARANTIA,", GeraSQLTabelaPreco("PRECO_GARANTIA", sPfAlias, iPfRevenda) + "XXX,", true);
				}

				sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_GARANTIAXXX", sPfTexto) + 18, 30));
				if ((Pos(" PRECO_GARANTIA ", sPfTexto) > 0
				|| Pos(" PRECO_GARANTIA,", sPfTexto) > 0)
				&& Copy(sPfCampos, 1, 14) != "PRECO_GARANTIA")
				{
					sPfAlias = "";

					sPfTexto = StringReplace(sPfTexto, " PRECO_GARANTIA ", GeraSQLTabelaPreco("PRECO_GARANTIA", sPfAlias, iPfRevenda) + "XXX ", true);
					sPfTexto = StringReplace(sPfTexto, " PRECO_GARANTIA,", GeraSQLTabelaPreco("PRECO_GARANTIA", sPfAlias, iPfRevenda) + "XXX,", true);

					while (Pos(" PRECO_GARANTIAXXX", sPfTexto) > 0)
					{
						sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_GARANTIAXXX", sPfTexto) + 18, 30));
						if (Copy(sPfCampos, 1, 1) == "," || Copy(UpperCase(sPfCampos), 1, 4) == "FROM")
							sPfTexto = StringReplace(sPfTexto, "PRECO_GARANTIAXXX", "PRECO_GARANTIA", true);
						else
							sPfTexto = StringReplace(sPfTexto, "PRECO_GARANTIAXXX", "", true);
					}
				}


				// Same steps for PRECO_ALTERNATIVO; 21 is this marker's length.
				if (Pos(".PRECO_ALTERNATIVO", sPfTexto) > 0)
				{
					sPfAlias = Trim(Copy(sPfTexto, Pos(".PRECO_ALTERNATIVO", sPfTexto) - 4, 4));
					while (Pos(" ", sPfAlias) > 0 || Pos("(", sPfAlias) > 0)
						sPfAlias = Copy(sPfAlias, 2, Length(sPfAlias));

					sPfTexto = StringReplace(sPfTexto, sPfAlias + ".PRECO_ALTERNATIVO", GeraSQLTabelaPreco("PRECO_ALTERNATIVO", sPfAlias, iPfRevenda) + "XXX", true);
				}

				sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_ALTERNATIVOXXX", sPfTexto) + 21, 30));
				if ((Pos(" PRECO_ALTERNATIVO ", sPfTexto) > 0
				|| Pos(" PRECO_ALTERNATIVO,", sPfTexto) > 0)
				&& Copy(sPfCampos, 1, 17) != "PRECO_ALTERNATIVO")
				{
					sPfAlias = "";

					sPfTexto = StringReplace(sPfTexto, " PRECO_ALTERNATIVO ", GeraSQLTabelaPreco("PRECO_ALTERNATIVO", sPfAlias, iPfRevenda) + "XXX ", true);
					sPfTexto = StringReplace(sPfTexto, " PRECO_ALTERNATIVO,", GeraSQLTabelaPreco("PRECO_ALTERNATIVO", sPfAlias, iPfRevenda) + "XXX,", true);

					while (Pos(" PRECO_ALTERNATIVOXXX", sPfTexto) > 0)
					{
						sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_ALTERNATIVOXXX", sPfTexto) + 21, 30));
						if (Copy(sPfCampos, 1, 1) == "," || Copy(UpperCase(sPfCampos), 1, 4) == "FROM")
							sPfTexto = StringReplace(sPfTexto, "PRECO_ALTERNATIVOXXX", "PRECO_ALTERNATIVO", true);
						else
							sPfTexto = StringReplace(sPfTexto, "PRECO_ALTERNATIVOXXX", "", true);
					}
				}


				// Same steps for PRECO_A_VISTA; 17 is this marker's length.
				if (Pos(".PRECO_A_VISTA", sPfTexto) > 0)
				{
					sPfAlias = Trim(Copy(sPfTexto, Pos(".PRECO_A_VISTA", sPfTexto) - 4, 4));
					while (Pos(" ", sPfAlias) > 0 || Pos("(", sPfAlias) > 0)
						sPfAlias = Copy(sPfAlias, 2, Length(sPfAlias));

					sPfTexto = StringReplace(sPfTexto, sPfAlias + ".PRECO_A_VISTA", GeraSQLTabelaPreco("PRECO_A_VISTA", sPfAlias, iPfRevenda) + "XXX", true);
				}


				sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_A_VISTAXXX", sPfTexto) + 17, 30));
				if ((Pos(" PRECO_A_VISTA ", sPfTexto) > 0
				|| Pos(" PRECO_A_VISTA,", sPfTexto) > 0)
				&& Copy(sPfCampos, 1, 13) != "PRECO_A_VISTA")
				{
					sPfAlias = "";

					sPfTexto = StringReplace(sPfTexto, " PRECO_A_VISTA ", GeraSQLTabelaPreco("PRECO_A_VISTA", sPfAlias, iPfRevenda) + "XXX ", true);
					sPfTexto = StringReplace(sPfTexto, " PRECO_A_VISTA,", GeraSQLTabelaPreco("PRECO_A_VISTA", sPfAlias, iPfRevenda) + "XXX,", true);

					while (Pos(" PRECO_A_VISTAXXX", sPfTexto) > 0)
					{
						sPfCampos = Trim(Copy(sPfTexto, Pos(" PRECO_A_VISTAXXX", sPfTexto) + 17, 30));
						if (Copy(sPfCampos, 1, 1) == "," || Copy(UpperCase(sPfCampos), 1, 4) == "FROM")
							sPfTexto = StringReplace(sPfTexto, "PRECO_A_VISTAXXX", "PRECO_A_VISTA", true);
						else
							sPfTexto = StringReplace(sPfTexto, "PRECO_A_VISTAXXX", "", true);
					}
				}

				// Restores the aliases hidden with '$$$' earlier.
				sPfTexto = StringReplace(sPfTexto, ") $$$PRECO_PUBLICO_ATUAL", ") PRECO_PUBLICO_ATUAL", true);
				sPfTexto = StringReplace(sPfTexto, ") $$$PRECO_GARANTIA", ") PRECO_GARANTIA", true);
				sPfTexto = StringReplace(sPfTexto, ") $$$PRECO_ALTERNATIVO", ") PRECO_ALTERNATIVO", true);
				sPfTexto = StringReplace(sPfTexto, ") $$$PRECO_A_VISTA", ") PRECO_A_VISTA", true);
			}

			// Puts back the GROUP BY clause cut off at the start; sPfComando is empty when there
			// was none.
			sPfTexto = sPfTexto + sPfComando;

			return sPfTexto;
		}

		/// <summary>
		/// Counts occurrences of one character; CompatBanco uses it to compare counts of '(' and
		/// ')'.
		/// </summary>
		public int NumStr(string PStr1, char PStr2)
		{
			int Ret = 0;
			for (int i = 0; i < PStr1.Length; i++)
			{
				if (PStr1[i] == PStr2)
					Ret++;
			}

			return Ret;
		}

		/// <summary>
		/// Maps the enum to the text form: SQL Server gives 'SQLSERVER' and every other kind
		/// 'ORACLE', so only SQL Server gets the dialect rewrite, while the price-column rewrite
		/// runs for all.
		/// </summary>
		public string CompatBanco(string Texto, TTipoBanco BancoDados, int iPfRevenda = 1, bool bPfInicializa = false)
		{
			string BDinc;
			BDinc = "ORACLE";
			if (BancoDados == TTipoBanco.SQLSERVER)
				BDinc = "SQLSERVER";

			return CompatBanco(Texto, BDinc, iPfRevenda, bPfInicializa);
		}

		/// <summary>
		/// Adapts a query to the target database. The price rewrite always runs; the rest only for
		/// 'SQLSERVER' in any letter case, and other targets get the text back after that first
		/// step. For SQL Server: length( becomes len(, aggregate names lose the space after them,
		/// join conditions are wrapped in parentheses, correlated aggregate subselects become left
		/// outer joins on derived tables T1, T2 and so on, operands of || get varchar casts, and
		/// finally Oracle names and types are mapped and || becomes +.
		/// </summary>
		public string CompatBanco(string Texto, string BancoDados, int iPfRevenda = 1, bool bPfInicializa = false)
		{
			int Pos1 = 0;
			int iPfSubselect = 0;
			int ParAberto = 0;
			int ParFecha = 0;
			int I = 0;
			string pcTexto = "";
			string pcTabela = "";
			string pcTrecho = "";
			string pcCampo = "";
			string pcAliasExterno = "";
			string pcVALOR = "";
			string pcGroupBy = "";
			string pcAlias = "";
			// Holds the table names and aliases found in one subselect's FROM list; slots are
			// filled from index 1, so a subselect can list at most 14 before the index runs past
			// the array.
			string[] sPfCampoTabela = new string[15];
			string pcRetorno = "";
			bool bPfLaco = false;

			Texto = VerificaTabelaPreco(Texto, iPfRevenda, bPfInicializa);

			if (UpperCase(BancoDados) == "SQLSERVER")
			{
				// Case-insensitive, so LENGTH( and Length( are converted too.
				Texto = StringReplace(Texto, "length(", "len(", true);

				// Removes the space after an aggregate name, so 'SUM (' becomes 'SUM('; the loop
				// repeats because each pass removes one space per occurrence.
				while ((Pos(" SUM ", UpperCase(Texto)) > 0) || Pos(",SUM ", UpperCase(Texto)) > 0
				 || (Pos(" COUNT ", UpperCase(Texto)) > 0) || Pos(",COUNT ", UpperCase(Texto)) > 0
				 || (Pos(" MIN ", UpperCase(Texto)) > 0) || Pos(",MIN ", UpperCase(Texto)) > 0
				 || (Pos(" MAX ", UpperCase(Texto)) > 0) || Pos(",MAX ", UpperCase(Texto)) > 0
				 || (Pos(" AVG ", UpperCase(Texto)) > 0) || Pos(",AVG ", UpperCase(Texto)) > 0)
				{
					Texto = StringReplace(Texto, " SUM ", " SUM", true);
					Texto = StringReplace(Texto, ",SUM ", ",SUM", true);
					Texto = StringReplace(Texto, " COUNT ", " COUNT", true);
					Texto = StringReplace(Texto, ",COUNT ", ",COUNT", true);
					Texto = StringReplace(Texto, " MIN ", " MIN", true);
					Texto = StringReplace(Texto, ",MIN ", ",MIN", true);
					Texto = StringReplace(Texto, " MAX ", " MAX", true);
					Texto = StringReplace(Texto, ",MAX ", ",MAX", true);
					Texto = StringReplace(Texto, " AVG ", " AVG", true);
					Texto = StringReplace(Texto, ",AVG ", ",AVG", true);
				}

				pcRetorno = "";

				pcTexto = "";
				// Wraps each join condition that does not start with '(' in parentheses. pcRetorno
				// collects the text up to and including ON; the condition is closed before the
				// nearest following LEFT, RIGHT, INNER, FULL, WHERE or comma, or at the end when
				// none follows. Example: 'join B on B.ID = A.ID where X = 1' becomes 'join B on
				// (B.ID = A.ID) where X = 1'.
				while (Pos(" ON ", UpperCase(Texto)) > 0)
				{
					pcRetorno = pcRetorno + Trim(Copy(Texto, 1, Pos(" ON ", UpperCase(Texto)) + 3));
					Texto = Trim(Copy(Texto, Pos(" ON ", UpperCase(Texto)) + 3, Length(Texto)));

					if (Pos("(", Trim(Texto)) != 1)
					{
						Texto = " (" + Trim(Texto);
						// Each check keeps the smaller of the current candidate and the next
						// keyword's position; a position of 0 means not found and is never chosen
						// over a real one.
						Pos1 = Pos("LEFT", UpperCase(Texto));

						if (Pos1 == 0 || ((Pos("RIGHT", UpperCase(Texto)) < Pos1) && Pos("RIGHT", UpperCase(Texto)) > 0))
							Pos1 = Pos("RIGHT", UpperCase(Texto));

						if (Pos1 == 0 || ((Pos("INNER", UpperCase(Texto)) < Pos1) && Pos("INNER", UpperCase(Texto)) > 0))
							Pos1 = Pos("INNER", UpperCase(Texto));

						if (Pos1 == 0 || ((Pos("FULL", UpperCase(Texto)) < Pos1) && Pos("FULL", UpperCase(Texto)) > 0))
							Pos1 = Pos("FULL", UpperCase(Texto));

						if (Pos1 == 0 || ((Pos("WHERE", UpperCase(Texto)) < Pos1) && Pos("WHERE", UpperCase(Texto)) > 0))
							Pos1 = Pos("WHERE", UpperCase(Texto));

						if (Pos1 == 0 || ((Pos(",", Texto) < Pos1) && Pos(",", Texto) > 0))
							Pos1 = Pos(",", Texto);

						if (Pos1 > 0)
						{
							pcRetorno = pcRetorno + " " + Trim(Copy(Texto, 1, Pos1 - 1)) + ") ";
							Texto = Trim(Copy(Texto, Pos1, Length(Texto)));
						}
						else
							Texto = Texto + ") ";
					}
				}
				// bPfLaco starts true so the subselect pass runs at least once; any conversion
				// sets it again, so passes repeat until one finds nothing more to convert.
				bPfLaco = true;
				Texto = pcRetorno + Texto;

				pcRetorno = "";
				iPfSubselect = 0;
				while (bPfLaco)
				{
					bPfLaco = false;
					// pcTexto is the working copy; Texto is reused below as a scratch buffer for
					// the subselect being converted and gets pcTexto back at the end of the pass.
					pcTexto = Texto;
					pcAliasExterno = "";
					pcAlias = "";

					for (I = 0; I < 15; I++)
						sPfCampoTabela[I] = "";

					// Loops while some MAX, SUM, AVG, MIN or COUNT is followed, after optional
					// spaces, by '('. Each occurrence checked is either chosen for conversion
					// (pcAlias) or renamed to a SUBSTITUIxx placeholder, so the same occurrence is
					// not found again; the placeholders turn back into the names after the loop.
					while ((Pos("MAX", UpperCase(pcTexto)) > 0
					   && Pos("(", Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									|| (Pos("SUM", UpperCase(pcTexto)) > 0
									&& Pos("(", Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									|| (Pos("AVG", UpperCase(pcTexto)) > 0
									&& Pos("(", Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									|| (Pos("MIN", UpperCase(pcTexto)) > 0
									&& Pos("(", Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									|| (Pos("COUNT", UpperCase(pcTexto)) > 0
									&& Pos("(", Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))) == 1))
					{
						// An aggregate counts as wrapping a subselect when a SELECT follows it and
						// either comes before the first ')' after it, or the text before that
						// SELECT has more '(' than ')' plus one and contains no FROM.
						if (Pos("MAX", UpperCase(pcTexto)) > 0
						 && Pos("(", Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1
						 && Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))))) > 0)
						{
							if (Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))))
							< Pos(")", Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))))
							|| (NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, '(') > NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, ')') + 1
								 && Pos("FROM", UpperCase(Trim(Copy(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto))))))))) == 0)
								)
							{
								pcAlias = "MAX";
							}
							else
							{
								// Not a subselect: StringReplace renames every MAX in pcTexto, in
								// any case, to the placeholder at once, so the next Pos moves on
								// to the other aggregates.
								if (Pos("MAX", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									pcTexto = StringReplace(pcTexto, "MAX", "SUBSTITUIMA", true);
							}
						}
						else
						{
							if (Pos("MAX", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("MAX", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
								pcTexto = StringReplace(pcTexto, "MAX", "SUBSTITUIMA", true);
						}

						// Same test and renaming for SUM, then AVG, MIN and COUNT; COUNT skips
						// five characters instead of three.
						if (Pos("SUM", UpperCase(pcTexto)) > 0
						 && Pos("(", Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1
						 && Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))))) > 0)
						{
							if (Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))))
							< Pos(")", Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))))
							|| (NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, '(') > NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, ')') + 1
								 && Pos("FROM", UpperCase(Trim(Copy(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto))))))))) == 0)
								)
							{
								pcAlias = "SUM";
							}
							else
							{
								if (Pos("SUM", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									pcTexto = StringReplace(pcTexto, "SUM", "SUBSTITUISU", true);
							}
						}
						else
						{
							if (Pos("SUM", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("SUM", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
								pcTexto = StringReplace(pcTexto, "SUM", "SUBSTITUISU", true);
						}

						if (Pos("AVG", UpperCase(pcTexto)) > 0
						 && Pos("(", Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1
						 && Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))))) > 0)
						{
							if (Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))))
							< Pos(")", Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))))
							|| (NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, '(') > NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, ')') + 1
								 && Pos("FROM", UpperCase(Trim(Copy(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto))))))))) == 0)
								)
							{
								pcAlias = "AVG";
							}
							else
							{
								if (Pos("AVG", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									pcTexto = StringReplace(pcTexto, "AVG", "SUBSTITUIAV", true);
							}
						}
						else
						{
							if (Pos("AVG", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("AVG", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
								pcTexto = StringReplace(pcTexto, "AVG", "SUBSTITUIAV", true);
						}

						if (Pos("MIN", UpperCase(pcTexto)) > 0
						 && Pos("(", Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1
						 && Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))))) > 0)
						{
							if (Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))))
							< Pos(")", Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))))
							|| (NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, '(') > NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))))))
													, ')') + 1
								 && Pos("FROM", UpperCase(Trim(Copy(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto))))))))) == 0)
								)
							{
								pcAlias = "MIN";
							}
							else
							{
								if (Pos("MIN", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
									pcTexto = StringReplace(pcTexto, "MIN", "SUBSTITUIMI", true);
							}
						}
						else
						{
							if (Pos("MIN", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("MIN", UpperCase(pcTexto)) + 3, Length(pcTexto)))) == 1)
								pcTexto = StringReplace(pcTexto, "MIN", "SUBSTITUIMI", true);
						}

						if (Pos("COUNT", UpperCase(pcTexto)) > 0
						 && Pos("(", Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))) == 1
						 && Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))))) > 0)
						{
							if (Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))))
							< Pos(")", Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))))
							|| (NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))))))
													, '(') > NumStr(Trim(Copy(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))))))
													, ')') + 1
								 && Pos("FROM", UpperCase(Trim(Copy(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))), 1,
													Pos("SELECT", UpperCase(Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto))))))))) == 0)
								)
							{
								pcAlias = "COUNT";
							}
							else
							{
								if (Pos("COUNT", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))) == 1)
									pcTexto = StringReplace(pcTexto, "COUNT", "SUBSTITUICO", true);
							}
						}
						else
						{
							if (Pos("COUNT", UpperCase(pcTexto)) > 0 && Pos("(", Trim(Copy(pcTexto, Pos("COUNT", UpperCase(pcTexto)) + 5, Length(pcTexto)))) == 1)
								pcTexto = StringReplace(pcTexto, "COUNT", "SUBSTITUICO", true);
						}

						// A subselect was chosen: from here it is cut out, turned into a derived
						// table and joined to the outer query.
						if (!Utils.StringEmpty(pcAlias))
						{
							bPfLaco = true;
							// iPfSubselect numbers the derived tables T1, T2 and so on across all
							// passes.
							iPfSubselect = iPfSubselect + 1;
							// pcCampo starts at the SELECT keyword that follows the aggregate.
							pcCampo = Copy(Trim(Copy(pcTexto, Pos(pcAlias, UpperCase(pcTexto)) + Length(pcAlias), Length(pcTexto))), Pos("SELECT",
																			UpperCase(Trim(Copy(pcTexto, Pos(pcAlias, UpperCase(pcTexto)) + Length(pcAlias), Length(pcTexto))))), Length(pcTexto));

							// Isola o subselect agregado
							Texto = "";
							I = 1;
							while (pcCampo[I] == '(')
								pcCampo = Copy(Trim(pcCampo), 2, Length(pcCampo));

							// Copies the subselect up to the ')' that closes it: the scan stops as
							// soon as closing parentheses outnumber opening ones.
							ParAberto = 0;
							ParFecha = 0;
							for (I = 0; I < pcCampo.Length; I++)
							{
								if (pcCampo[I] == '(')
								{
									ParAberto = ParAberto + 1;
								}

								if (pcCampo[I] == ')')
								{
									ParFecha = ParFecha + 1;
								}

								if (ParFecha > ParAberto)
								{
									break;
								}

								Texto = Texto + pcCampo[I];
							}

							// The subselect text in the outer query is swapped for a placeholder,
							// later replaced by Tn.VALOR.
							pcTexto = StringReplace(pcTexto, Texto, " PONTO_DE_SUBSTITUICAO ", true);

							// Expressão selecionada no subselect
							pcVALOR = Copy(Trim(Copy(Texto, 7, Length(Texto))), 1, Pos(" FROM", Trim(Copy(UpperCase(Texto), 7, Length(Texto)))));
							// Position 7 skips the six letters of 'select'. When the selected
							// expression contains '(', it is taken again up to its first balanced
							// closing parenthesis, e.g. 'max(V)' from 'max(V) from X'.
							if (Pos("(", pcVALOR) > 0)
							{
								pcTrecho = Trim(Copy(Texto, 7, Length(Texto)));
								ParAberto = 0;
								ParFecha = 0;
								pcVALOR = "";
								for (I = 0; I < pcTrecho.Length; I++)
								{
									if (pcTrecho[I] == '(')
										ParAberto = ParAberto + 1;
									if (pcTrecho[I] == ')')
										ParFecha = ParFecha + 1;
									pcVALOR = pcVALOR + pcTrecho[I];
									if (ParFecha == ParAberto && ParFecha > 0)
										break;
								}
							}

							// Gives the selected expression the alias VALOR so the outer query can
							// read it as Tn.VALOR.
							Texto = StringReplace(Texto, pcVALOR, pcVALOR + " VALOR ", true);

							// Tabelas do subselect
							I = 1;
							// pcTabela is the FROM list up to WHERE; each round stores one table
							// in sPfCampoTabela. A first word of LEFT, RIGHT, INNER or FULL skips
							// to the table after JOIN and cuts out its parenthesised ON condition.
							pcTabela = Trim(Copy(Texto, Pos(" FROM ", UpperCase(Texto)) + 5, Pos(" WHERE ", Copy(UpperCase(Texto), Pos(" FROM ", UpperCase(Texto)) + 5, Length(Texto))))) + " ";
							while (!Utils.StringEmpty(Trim(pcTabela)))
							{
								if (UpperCase(Copy(pcTabela, 1, Pos(" ", pcTabela) - 1)) == "LEFT"
								 || UpperCase(Copy(pcTabela, 1, Pos(" ", pcTabela) - 1)) == "RIGHT"
								 || UpperCase(Copy(pcTabela, 1, Pos(" ", pcTabela) - 1)) == "INNER"
								 || UpperCase(Copy(pcTabela, 1, Pos(" ", pcTabela) - 1)) == "FULL")
								{
									pcTabela = Trim(Copy(pcTabela, Pos("JOIN ", UpperCase(pcTabela)) + 4, Length(pcTabela)));
									pcTabela = StringReplace(pcTabela, " ON ", " ", true);
									pcTabela = StringReplace(pcTabela, " ON(", "(", true);
									Pos1 = 0;
									ParAberto = 0;
									ParFecha = 0;
									for (int J = 0; J < pcTabela.Length; J++)
									{
										if (pcTabela[J] == '(')
										{
											if (ParAberto == 0)
											{
												Pos1 = J;
											}
											ParAberto = ParAberto + 1;
										}

										if (pcTabela[J] == ')')
											ParFecha = ParFecha + 1;

										if (ParFecha == ParAberto && ParFecha > 0)
										{
											pcTabela = StringReplace(pcTabela, Copy(pcTabela, Pos1 + 1, J - Pos1 + 1), " ", true);
											break;
										}
									}
								}

								// When another word follows the table name it overwrites the slot,
								// so for 'X A' the slot ends as the alias A, which is what the
								// WHERE conditions use.
								sPfCampoTabela[I] = Copy(pcTabela, 1, Pos(" ", pcTabela));
								pcTabela = Trim(Copy(pcTabela, Pos(" ", pcTabela), Length(pcTabela))) + " ";

								if (!Utils.StringEmpty(pcTabela))
								{
									if (Pos(",", pcTabela) > 0)
									{
										sPfCampoTabela[I] = Trim(Copy(pcTabela, 1, Pos(",", pcTabela) - 1));
										pcTabela = Trim(Copy(pcTabela, Pos(",", pcTabela) + 1, Length(pcTabela))) + " ";
									}
									else if (Pos(" ", pcTabela) > 0)
									{
										sPfCampoTabela[I] = Trim(Copy(pcTabela, 1, Pos(" ", pcTabela)));
										pcTabela = Trim(Copy(pcTabela, Pos(" ", pcTabela) + 1, Length(pcTabela)));

										if (Pos(")", pcTabela) > 0 && Pos(")", pcTabela) < Pos(",", pcTabela))
											pcTabela = Trim(Copy(pcTabela, Pos(")", pcTabela) + 1, Length(pcTabela)));
										else if (Pos(",", pcTabela) > 0 && Pos(",", pcTabela) < Pos(")", pcTabela))
											pcTabela = Trim(Copy(pcTabela + " ", Pos(",", pcTabela) + 1, Length(pcTabela)));
									}
								}

								I++;
							}

							// Alias da consulta externa referenciado no where do subselect
							pcTabela = Trim(Copy(Texto, Pos(" WHERE ", UpperCase(Texto)) + 6, Length(Texto))) + " ";
							// The WHERE conditions are read as left=right pairs with AND removed;
							// the first dotted prefix that is not one of the recorded tables is
							// taken as the outer alias.
							pcTabela = StringReplace(pcTabela, " AND ", " ", true);
							while (!Utils.StringEmpty(pcTabela.Trim()))
							{
								pcTrecho = Copy(pcTabela, 1, Pos("=", pcTabela));
								pcTabela = Trim(Copy(pcTabela, Pos("=", pcTabela) + 1, Length(pcTabela))) + " ";
								pcTrecho = pcTrecho + Copy(pcTabela, 1, Pos(" ", pcTabela));
								pcTabela = Trim(Copy(pcTabela, Pos(" ", pcTabela) + 1, Length(pcTabela))) + " ";

								pcAliasExterno = "";
								for (I = 0; I < pcTrecho.Length; I++)
								{
									pcAliasExterno = pcAliasExterno + pcTrecho[I];

									if (pcTrecho[I] == '.')
									{
										for (int J = 0; J < 15; J++)
										{
											// The prefix is compared with each recorded table; a
											// match means it belongs to the subselect and is
											// discarded.
											pcAliasExterno = Trim(StringReplace(pcAliasExterno, ".", "", true));
											if (sPfCampoTabela[J] == pcAliasExterno)
											{
												pcAliasExterno = "";
												break;
											}
										}

										if (Utils.StringEmpty(pcAliasExterno))
											continue;

										break;
									}

									if (pcTrecho[I] == ' ' || pcTrecho[I] == '=')
										pcAliasExterno = "";
								}

								if (!Utils.StringEmpty(pcAliasExterno))
									break;
							}

							// Move as condições de ligação para o join
							pcTabela = Trim(Copy(Texto, Pos(" WHERE ", UpperCase(Texto)) + 6, Length(Texto))) + " ";
							// Each condition naming the outer alias is removed from the subselect,
							// its subselect-side column is added to the select list (and to GROUP
							// BY when the value aggregates), and the condition, rewritten on Tn,
							// is added to pcGroupBy, which becomes the join's ON clause.
							pcGroupBy = "";
							while (!Utils.StringEmpty(Trim(pcTabela)))
							{
								if (Pos("AND ", UpperCase(pcTabela)) > 0)
								{
									pcTrecho = " " + Trim(Copy(pcTabela, 1, Pos("AND ", UpperCase(pcTabela)) - 1)) + " ";

									// A condition holding its own SELECT is skipped whole, up to
									// its balanced closing parenthesis.
									if (Pos("SELECT", UpperCase(pcTrecho)) > 0)
									{
										ParAberto = 0;
										ParFecha = 0;
										pcTrecho = "";
										for (I = 0; I < pcTabela.Length; I++)
										{
											if (pcTabela[I] == '(')
												ParAberto = ParAberto + 1;
											if (pcTabela[I] == ')')
												ParFecha = ParFecha + 1;
											pcTrecho = pcTrecho + pcTabela[I];
											if (ParFecha == ParAberto && ParFecha > 0)
												break;
										}

										pcTabela = Trim(Copy(pcTabela, Length(pcTrecho) + 1, Length(pcTabela))) + " ";
									}
									else
									{
										if (Pos(" " + pcAliasExterno + ".", pcTrecho) > 0 || Pos("=" + pcAliasExterno + ".", pcTrecho) > 0)
										{
											Texto = StringReplace(Texto, Copy(pcTabela, 1, Pos("AND ", UpperCase(pcTabela)) + 2), " ", true);

											// Picks the side of '=' that does not hold the outer
											// alias; that column is what the derived table must
											// expose.
											if (Pos(pcAliasExterno + ".", pcTrecho) > Pos("=", pcTrecho))
												pcCampo = Trim(Copy(pcTrecho, 1, Pos("=", UpperCase(pcTrecho)) - 1));
											else
												pcCampo = Trim(Copy(pcTrecho, Pos("=", UpperCase(pcTrecho)) + 1, Length(pcTrecho)));

											// Re-points the column at the derived table: 'X.ID'
											// becomes 'T1.ID', and a bare 'ID' becomes 'T1.ID'.
											if (Pos(".", pcCampo) > 0)
												pcTrecho = StringReplace(pcTrecho, pcCampo, "T" + IntToStr(iPfSubselect) + Copy(pcCampo, Pos(".", pcCampo), Length(pcCampo)), true);
											else if (Pos("=" + pcCampo, pcTrecho) > 0)
												pcTrecho = StringReplace(pcTrecho, "=" + pcCampo, "=T" + IntToStr(iPfSubselect) + "." + pcCampo, true);
											else
												pcTrecho = StringReplace(pcTrecho, " " + pcCampo, " T" + IntToStr(iPfSubselect) + "." + pcCampo, true);

											if (pcGroupBy == "")
												pcGroupBy = pcTrecho;
											else
												pcGroupBy = pcGroupBy + " and " + pcTrecho;

											// A DISTINCT right after select stays in front of the
											// added column; the limit of 12 restricts this to the
											// start of the text.
											if (Pos("DISTINCT", UpperCase(Texto)) < 12 && Pos("DISTINCT", UpperCase(Texto)) != 0)
												Texto = "select distinct " + pcCampo + "," + Copy(Texto, Pos("DISTINCT", UpperCase(Texto)) + 8, Length(Texto));
											else
												Texto = "select " + pcCampo + "," + Copy(Texto, 7, Length(Texto));

											// When the value aggregates, the added column must
											// also be grouped; an existing GROUP BY gets it
											// appended.
											if (ContemAgregacao(pcVALOR))
											{
												if (Pos("GROUP", UpperCase(Texto)) > 0 && Pos("BY", UpperCase(Texto)) > 0)
													Texto = Texto + ", " + pcCampo;
												else
													Texto = Trim(Texto) + " Group by " + pcCampo;
											}
										}

										pcTabela = Trim(Copy(pcTabela, Pos("AND ", UpperCase(pcTabela)) + 3, Length(pcTabela))) + " ";
									}
								}
								else
								{
									// Last condition, with no AND after it: handled like the
									// others, then the scan ends.
									pcTrecho = " " + Trim(pcTabela);

									if (Pos("SELECT", UpperCase(pcTrecho)) > 0)
									{
										pcTabela = "";
									}
									else
									{
										if (Pos(" " + pcAliasExterno + ".", pcTrecho) > 0 || Pos("=" + pcAliasExterno + ".", pcTrecho) > 0)
										{
											Texto = StringReplace(Texto, pcTrecho, " ", true);

											if (Pos(pcAliasExterno + ".", pcTrecho) > Pos("=", pcTrecho))
												pcCampo = Trim(Copy(pcTrecho, 1, Pos("=", UpperCase(pcTrecho)) - 1));
											else
												pcCampo = Trim(Copy(pcTrecho, Pos("=", UpperCase(pcTrecho)) + 1, Length(pcTrecho)));

											if (Pos(".", pcCampo) > 0)
												pcTrecho = StringReplace(pcTrecho, pcCampo, "T" + IntToStr(iPfSubselect) + Copy(pcCampo, Pos(".", pcCampo), Length(pcCampo)), true);
											else if (Pos("=" + pcCampo, pcTrecho) > 0)
												pcTrecho = StringReplace(pcTrecho, "=" + pcCampo, "=T" + IntToStr(iPfSubselect) + "." + pcCampo, true);
											else
												pcTrecho = StringReplace(pcTrecho, " " + pcCampo, " T" + IntToStr(iPfSubselect) + "." + pcCampo, true);

											if (pcGroupBy == "")
												pcGroupBy = pcTrecho;
											else
												pcGroupBy = pcGroupBy + " and " + pcTrecho;

											if (Pos("DISTINCT", UpperCase(Texto)) < 12 && Pos("DISTINCT", UpperCase(Texto)) != 0)
												Texto = "select distinct " + pcCampo + "," + Copy(Texto, Pos("DISTINCT", UpperCase(Texto)) + 8, Length(Texto));
											else
												Texto = "select " + pcCampo + ", " + Copy(Texto, 7, Length(Texto));

											if (ContemAgregacao(pcVALOR))
											{
												if (Pos("GROUP", UpperCase(Texto)) > 0 && Pos("BY", UpperCase(Texto)) > 0)
													Texto = Texto + ", " + pcCampo;
												else
													Texto = Trim(Texto) + " Group by " + pcCampo;
											}
										}

										pcTabela = "";
									}
								}
							}

							// Remove WHERE / AND que sobraram no final
							Texto = Trim(Texto);
							// Reads the last word so a trailing WHERE or AND left by the removals
							// can be cut off.
							pcTrecho = "";
							for (I = Texto.Length - 1; I >= 0; I--)
							{
								if (Texto[I] == ' ')
									break;
								pcTrecho = Texto[I] + pcTrecho;
							}

							if (UpperCase(pcTrecho) == "WHERE")
								Texto = Trim(Copy(Texto, 1, Length(Texto) - 5));
							else if (UpperCase(pcTrecho) == "AND")
								Texto = Trim(Copy(Texto, 1, Length(Texto) - 3));

							// Walks the text backwards and drops a WHERE or AND standing right
							// before GROUP, which remains when every condition was moved.
							if (Pos("GROUP", UpperCase(Texto)) > 0)
							{
								pcTrecho = "";
								for (I = Texto.Length - 1; I >= 0; I--)
								{
									if (Texto[I] == ' ')
									{
										string pcPalavra = UpperCase(Copy(pcTrecho, 1, Pos(" ", pcTrecho) - 1));
										bool bGrupo = UpperCase(Trim(Copy(pcTrecho, Pos(" ", pcTrecho), Pos(" ", Copy(pcTrecho, Pos(" ", pcTrecho) + 1, Length(pcTrecho)))))) == "GROUP";

										if ((pcPalavra == "AND" || pcPalavra == "WHERE") && bGrupo)
											pcTrecho = Copy(pcTrecho, Pos(" ", pcTrecho), Length(pcTrecho));
										else if (bGrupo)
											pcTrecho = Trim(pcTrecho);
									}

									pcTrecho = Texto[I] + pcTrecho;
								}

								Texto = pcTrecho;
							}

							// Troca o subselect por um left join
							Texto = " left outer join (" + Texto + ") T" + IntToStr(iPfSubselect) + " on (" + pcGroupBy + ")";

							// Pos1 marks where the placeholder stood; the placeholder becomes
							// Tn.VALOR and the join is inserted after the outer alias in the text
							// from that point on.
							Pos1 = Pos(" PONTO_DE_SUBSTITUICAO ", UpperCase(pcTexto));
							pcTexto = StringReplace(pcTexto, " PONTO_DE_SUBSTITUICAO ", "T" + IntToStr(iPfSubselect) + ".VALOR", true);

							pcCampo = Copy(pcTexto, Pos1, Length(pcTexto));
							// If the outer alias is followed by ON, the join goes after that
							// alias's balanced ON condition; otherwise it is placed right after
							// the alias when followed by a space, a line break or a comma.
							if (UpperCase(Copy(Trim(Copy(pcCampo, Pos(" " + pcAliasExterno + " ", UpperCase(pcCampo)) + 2 + Length(pcAliasExterno), Length(pcCampo))), 1, 2)) == "ON")
							{
								pcTabela = Copy(pcCampo, Pos(" " + pcAliasExterno + " ", UpperCase(pcCampo)) + 2 + Length(pcAliasExterno), Length(pcCampo));
								pcTrecho = "";
								ParAberto = 0;
								ParFecha = 0;
								for (I = 0; I < pcTabela.Length; I++)
								{
									if (pcTabela[I] == '(')
										ParAberto = ParAberto + 1;
									if (pcTabela[I] == ')')
										ParFecha = ParFecha + 1;
									pcTrecho = pcTrecho + pcTabela[I];
									if (ParFecha == ParAberto && ParFecha > 0)
										break;
								}

								pcTabela = pcTrecho + Texto;
								pcCampo = StringReplace(pcCampo, pcTrecho, pcTabela, true);
							}
							else
							{
								pcCampo = StringReplace(pcCampo, " " + pcAliasExterno + " ", " " + pcAliasExterno + " " + Texto, true);
								pcCampo = StringReplace(pcCampo, " " + pcAliasExterno + Environment.NewLine, " " + pcAliasExterno + Environment.NewLine + Texto, true);
								pcCampo = StringReplace(pcCampo, " " + pcAliasExterno + ",", " " + pcAliasExterno + Texto + ",", true);
							}

							pcTexto = Copy(pcTexto, 1, Pos1 - 1) + pcCampo;
							// The chosen aggregate is hidden as well, so the next search moves on
							// to the next aggregate.
							pcTexto = StringReplace(pcTexto, pcAlias, "SUBSTITUI" + Copy(pcAlias, 1, 2), true);

							pcAlias = "";
						}
					}

					// Puts the aggregate names back once no candidate remains.
					pcTexto = StringReplace(pcTexto, "SUBSTITUIMA", "MAX", true);
					pcTexto = StringReplace(pcTexto, "SUBSTITUIMI", "MIN", true);
					pcTexto = StringReplace(pcTexto, "SUBSTITUISU", "SUM", true);
					pcTexto = StringReplace(pcTexto, "SUBSTITUIAV", "AVG", true);
					pcTexto = StringReplace(pcTexto, "SUBSTITUICO", "COUNT", true);

					Texto = pcTexto;
					pcRetorno = "";
				}

				//Substitui || por +
				Texto = StringReplace(Texto, Environment.NewLine, " ", true);
				pcVALOR = "";
				// Operands of || are wrapped in cast(... as varchar(1000)) so that numeric
				// operands are joined as text once || becomes +. The text before each || is walked
				// word by word; words already cast, COALESCE groups and pieces with exactly one
				// single quote are copied without a cast.
				if (Pos("||", Texto) > 0)
				{
					while (Pos("||", Texto) > 0)
					{
						pcVALOR = Trim(Copy(Texto, 1, Pos("||", Texto) - 1));

						while (Pos("( ", pcVALOR) > 0)//remover espaços após parênteses
							pcVALOR = StringReplace(pcVALOR, "( ", "(", true);
						Texto = Trim(Copy(Texto, Pos("||", Texto) + 2, Length(Texto)));
						bool bLaco = false;
						while (Pos(" ", pcVALOR) > 0)
						{
							// A value ending in nested parentheses (more ')' than '(' after its
							// first word, at least two ')', no comma or UNION) is scanned back to
							// the space before that balanced group; bLaco keeps this branch from
							// running twice in a row.
							if (NumStr(Trim(Copy(pcVALOR, Pos(" ", pcVALOR), Length(pcVALOR))), ')') > NumStr(Trim(Copy(pcVALOR, Pos(" ", pcVALOR), Length(pcVALOR))), '(')
								&& pcVALOR[Length(pcVALOR) - 1] == ')' && Pos(",", pcVALOR) == 0 && Pos("UNION", UpperCase(pcVALOR)) == 0
								&& NumStr(Trim(Copy(pcVALOR, Pos(" ", pcVALOR), Length(pcVALOR))), ')') > 1 && !bLaco)
							{
								bLaco = true;
								pcCampo = "";
								ParAberto = 0;
								ParFecha = 0;
								I = pcVALOR.Length - 1;
								for (; I >= 0; I--)
								{
									if (pcVALOR[I] == '(')
										ParAberto = ParAberto + 1;
									if (pcVALOR[I] == ')')
										ParFecha = ParFecha + 1;
									if (ParFecha == ParAberto && ParFecha > 0 && pcVALOR[I] == ' ')
										break;
									pcCampo = pcVALOR[I] + pcCampo;
								}
								if (I > 1)
									continue;
								else
									break;
							}
							else
							{
								bLaco = false;
								// A COALESCE(...) group is copied whole, up to its balanced
								// closing parenthesis, without a cast.
								if (Pos("COALESCE", UpperCase(Trim(pcVALOR))) == 1)
								{
									pcCampo = "";
									ParAberto = 0;
									ParFecha = 0;

									for (I = 0; I < pcVALOR.Length; I++)
									{
										if (pcVALOR[I] == '(')
											ParAberto = ParAberto + 1;
										if (pcVALOR[I] == ')')
											ParFecha = ParFecha + 1;
										pcCampo = pcCampo + pcVALOR[I];
										if (ParFecha == ParAberto && ParFecha > 0)
											break;
									}
									if (ParFecha == ParAberto && ParFecha > 0)
									{
										pcRetorno = pcRetorno + pcCampo;
										pcVALOR = Trim(StringReplace(pcVALOR, pcCampo, "", true));
									}
									else
									{
										if (Pos(" ", Trim(pcVALOR)) > 0 && Pos("CAST", UpperCase(Copy(Trim(pcVALOR), 1, Pos(" ", Trim(pcVALOR))))) == 0
										&& Copy(pcRetorno, pcRetorno.Length - 1, 2) == "||" && Pos("CASE", UpperCase(Copy(Trim(pcVALOR), 1, Pos(" ", Trim(pcVALOR))))) == 0
										&& NumStr(Trim(Copy(pcVALOR, 1, pcVALOR.Length)), '\'') != 1)
										{
											if (pcVALOR[Pos(" ", pcVALOR) - 1] == ')')
											{
												pcRetorno = pcRetorno + " cast(" + Copy(pcVALOR, 1, Pos(" ", pcVALOR) - 2) + " as varchar(1000))) ";
											}
											else
											{
												pcRetorno = pcRetorno + " cast(" + Copy(pcVALOR, 1, Pos(" ", pcVALOR)) + " as varchar(1000)) ";
											}
										}
										else
											pcRetorno = pcRetorno + Copy(pcVALOR, 1, Pos(" ", pcVALOR));
										pcVALOR = Copy(pcVALOR, Pos(" ", pcVALOR) + 1, Length(pcVALOR));
									}
								}
								else
								{
									if (Pos(" ", Trim(pcVALOR)) > 0 && Pos("CAST", UpperCase(Copy(Trim(pcVALOR), 1, Pos(" ", Trim(pcVALOR))))) == 0
									&& Copy(pcRetorno, pcRetorno.Length - 1, 2) == "||" && Pos("CASE", UpperCase(Copy(Trim(pcVALOR), 1, Pos(" ", Trim(pcVALOR))))) == 0
									&& NumStr(Trim(Copy(pcVALOR, 1, Pos(" ", Trim(pcVALOR)))), '\'') == 0)
									{
										if (pcVALOR[Pos(" ", pcVALOR) - 1] == ')')
										{
											pcRetorno = pcRetorno + " cast(" + Copy(pcVALOR, 1, Pos(" ", pcVALOR) - 2) + " as varchar(1000))) ";
										}
										else
										{
											pcRetorno = pcRetorno + " cast(" + Copy(pcVALOR, 1, Pos(" ", pcVALOR)) + " as varchar(1000)) ";
										}
									}
									else
										pcRetorno = pcRetorno + Copy(pcVALOR, 1, Pos(" ", pcVALOR));
									pcVALOR = Copy(pcVALOR, Pos(" ", pcVALOR) + 1, Length(pcVALOR));
								}
							}
						}
						// The last piece before || gets a cast unless it is blank, already a CAST,
						// a CHAR or VARCHAR type, or holds exactly one single quote; a piece with
						// '(' gets the cast opened right after its first '('.
						if (Utils.StringEmpty(Trim(pcVALOR)) || Pos("CAST", UpperCase(Trim(pcVALOR))) > 0 || Pos(" CHAR", " " + UpperCase(Trim(pcVALOR))) > 0 || Pos(" VARCHAR", " " + UpperCase(Trim(pcVALOR))) > 0)
							pcRetorno = pcRetorno + pcVALOR + "||";
						else if (Pos("(", pcVALOR) > 0)
							pcRetorno = pcRetorno + Copy(pcVALOR, 1, Pos("(", pcVALOR)) + "cast(" + Copy(pcVALOR, Pos("(", pcVALOR) + 1, Length(pcVALOR)) + " as varchar(1000))||";
						else if (NumStr(Trim(Copy(pcVALOR, 1, Length(pcVALOR))), '\'') != 1)
							pcRetorno = pcRetorno + "cast(" + pcVALOR + " as varchar(1000))||";
						else
							pcRetorno = pcRetorno + pcVALOR + "||";
					}

					// The operand after the last || is cast too: a COALESCE or parenthesised group
					// whole, text up to a comma left as is when it already has a CAST, text up to
					// ')' or up to a literal's closing quote, otherwise text up to the next space.
					if (Pos("COALESCE", UpperCase(Trim(Texto))) == 1 || Pos("(", Texto) == 1)
					{
						pcCampo = "";
						ParAberto = 0;
						ParFecha = 0;

						for (I = 0; I < Texto.Length; I++)
						{
							if (Texto[I] == '(')
								ParAberto = ParAberto + 1;
							if (Texto[I] == ')')
								ParFecha = ParFecha + 1;
							pcCampo = pcCampo + Texto[I];
							if (ParFecha == ParAberto && ParFecha > 0)
								break;
						}
						pcRetorno = pcRetorno + "cast (" + pcCampo + " as varchar(1000)) ";
						Texto = Trim(StringReplace(Texto, pcCampo, "", true));
					}
					else if (Pos("CAST", UpperCase(Copy(Texto, 1, Pos(",", Texto) - 1))) > 0)
					{
						pcRetorno = pcRetorno + Copy(Texto, 1, Pos(",", Texto) - 1);
						Texto = Trim(Copy(Texto, Pos(",", Texto), Length(Texto)));
					}
					else if (Pos(")", Texto) < Pos(" ", Texto) && Pos(")", Texto) > 0)
					{
						pcRetorno = pcRetorno + "cast(" + Copy(Texto, 1, Pos(")", Texto) - 1) + " as varchar(1000))";
						Texto = Trim(Copy(Texto, Pos(")", Texto), Length(Texto)));
					}
					else if (Pos("'", Texto) == 1)
					{
						pcRetorno = pcRetorno + "cast(" + Copy(Texto, 1, Pos("'", Copy(Texto, 2, Length(Texto))) + 1) + " as varchar(1000))";
						Texto = Trim(Copy(Texto, Pos("'", Copy(Texto, 2, Length(Texto))) + 2, Length(Texto)));
					}
					else
					{
						pcRetorno = pcRetorno + "cast(" + Copy(Texto, 1, Pos(" ", Texto) - 1) + " as varchar(1000))";
						Texto = Trim(Copy(Texto, Pos(" ", Texto), Length(Texto)));
					}
				}
				// pcRetorno holds everything up to and including the last cast operand; the rest
				// of the query follows unchanged.
				Texto = pcRetorno + Texto;

				// Maps Oracle-style names case-insensitively: DATE to DATETIME, CURRENT_DATE to
				// CURRENT_TIMESTAMP, NUMBER to NUMERIC and SUBSTR to SUBSTRING; each pattern only
				// matches with the surrounding space or parenthesis shown.
				Texto = StringReplace(Texto, " DATE ", " DATETIME ", true);
				Texto = StringReplace(Texto, " DATE)", " DATETIME)", true);
				Texto = StringReplace(Texto, "CURRENT_DATE", "CURRENT_TIMESTAMP", true);
				Texto = StringReplace(Texto, " NUMBER ", " NUMERIC ", true);
				Texto = StringReplace(Texto, " NUMBER)", " NUMERIC)", true);
				Texto = StringReplace(Texto, " NUMBER(", " NUMERIC(", true);
				Texto = StringReplace(Texto, " SUBSTR(", " SUBSTRING( ", true);
				Texto = StringReplace(Texto, " SUBSTR ", " SUBSTRING  ", true);
				Texto = StringReplace(Texto, "(SUBSTR(", " SUBSTRING( ", true);
				Texto = StringReplace(Texto, "(SUBSTR ", " SUBSTRING( ", true);
				Texto = StringReplace(Texto, "||SUBSTR ", "||SUBSTRING ", true);
				Texto = StringReplace(Texto, "||SUBSTR(", "||SUBSTRING(", true);
				Texto = StringReplace(Texto, "+SUBSTR ", "+SUBSTRING ", true);
				Texto = StringReplace(Texto, "+SUBSTR(", "+SUBSTRING(", true);
				// Last step: every remaining || becomes + and the result is trimmed.
				return Trim(StringReplace(Texto, "||", "+", true));
			}
			else
				return Texto;
		}

		/// <summary>
		/// True when valor uses an aggregate, including one already hidden as a SUBSTITUIxx
		/// placeholder; each name must be preceded by a space or '(', and a space is added in front
		/// of valor so a name at its very start also matches.
		/// </summary>
		private bool ContemAgregacao(string valor)
		{
			string[] agregacoes =
			{
				" MAX", " MIN", " SUM", " AVG", " COUNT",
				"(MAX", "(MIN", "(SUM", "(AVG", "(COUNT",
				" SUBSTITUIMA", " SUBSTITUIMI", " SUBSTITUISU", " SUBSTITUIAV", " SUBSTITUICO",
				"(SUBSTITUIMA", "(SUBSTITUIMI", "(SUBSTITUISU", "(SUBSTITUIAV", "(SUBSTITUICO"
			};

			foreach (string agregacao in agregacoes)
			{
				if (Pos(agregacao, UpperCase(" " + valor)) > 0)
					return true;
			}

			return false;
		}
	}
}
