using System;
using System.Xml;
using System.Net;
using System.Net.Mail;
using System.IO;
using Velvetia.Core.Utils;
using Velvetia.Core.Crypto;
using System.Windows.Forms;
using Velvetia.Core.Erroo;

namespace Velvetia.Threeter
{
    /// <summary>
    /// Classe que interage diretamente com a API do Twitter
    /// </summary>
    public class TwitterManager
    {
        /// <summary>
        /// Classe para alerta de status do Twitter
        /// </summary>
        public class StatusAlert
        {
            /// <summary>
            /// Apelido
            /// </summary>
            public String ScreenName;

            /// <summary>
            /// Nome
            /// </summary>
            public String Name;

            /// <summary>
            /// Mensagem
            /// </summary>
            public String Text;

            /// <summary>
            /// Data da mensagem
            /// </summary>
            public String CreatedAt;
        }

        /// <summary>
        /// Classe para informações dos usuários do Twitter
        /// </summary>
        public class UserInfo
        {
            /// <summary>
            /// Apelido
            /// </summary>
            public String ScreenName;

            /// <summary>
            /// Nome
            /// </summary>
            public String Name;

            /// <summary>
            /// Localidade
            /// </summary>
            public String Location;

            /// <summary>
            /// Url pessoal
            /// </summary>
            public String Url;

            /// <summary>
            /// Url da imagem do perfil
            /// </summary>
            public String ProfileImageUrl;
        }

        /// <summary>
        /// Quantidade máxima de caracteres que o twitter permite
        /// </summary>
        public const int MAXCHARACTERS = 149;

        /// <summary>
        /// Classe com informações do usuário logado
        /// </summary>
        public static UserInfo LoggedUserInfo { get; private set; }

        /// <summary>
        /// Usuário logado
        /// </summary>
        public static String Username { get; set; }

        /// <summary>
        /// Senha do usuário logado
        /// </summary>
        public static String Password { get; set; }

        /// <summary>
        /// Endereço da API do Twitter
        /// </summary>
        public static String ApiUrl { get; set; }

        static TwitterManager()
        {
            ApiUrl = "https://twitter.com/";
            // LoggedUserInfo is never null, but all its fields stay null until a lookup succeeds.
            LoggedUserInfo = new UserInfo();
        }

        /// <summary>
        /// Executa o teste dos dados informados
        /// </summary>
        /// <param name="testUsername">Usuário</param>
        /// <param name="testPassword">Senha</param>
        /// <returns>Retorna em branco caso tenha sido executado com sucesso, caso contrário retorna a mensagem de erro</returns>
        public static String TestLogin(String testUsername, String testPassword)
        {
            // Guarda os dados atuais
            String oldUsername = TwitterManager.Username;
            // The credentials are swapped because GetWebResponse reads the static properties when
            // the request is built. The test posts a real status message.
            String oldPassword = TwitterManager.Password;

            // Insere os dados para teste
            TwitterManager.Username = testUsername;
            TwitterManager.Password = testPassword;

            // Executa o teste
            String result = TwitterManager.UpdateStatus(Messages.TestingMessage);

            // Recupera os dados atuais
            TwitterManager.Username = oldUsername;
            // UpdateStatus catches every exception, so this restore always runs.
            TwitterManager.Password = oldPassword;

            // Retorna o resultado
            return result;
        }
        /// <summary>
        /// Atualiza o status do Twitter
        /// </summary>
        /// <param name="message">Novo status</param>
        /// <returns>
        /// Retorna uma mensagem de erro caso ocorra algum problema
        /// </returns>
        public static String UpdateStatus(String message)
        {
            // Resultado final
            String result;

            // An empty string means success. On failure the result holds either the exception text
            // or the raw response body.
            try
            {
                // Faz a chamada da API
                HttpWebResponse webResponse = GetWebResponse("statuses/update.xml?source=threeter&status=" + Uri.EscapeDataString(message ?? String.Empty), "POST");

                // Recupera a resposta; a resposta é fechada mesmo se a leitura falhar
                using (webResponse)
                {
                    StreamReader reader = new StreamReader(webResponse.GetResponseStream());
                    result = reader.ReadToEnd();
                    reader.Close();
                }

                // Em caso de sucesso
                if (result.Contains("<status>"))
                    result = String.Empty;
            }
            catch (Exception er)
            {
                // GetResponse throws WebException for error status codes such as a rejected login,
                // so that text becomes the result.
                result = er.Message;
            }
            return result;
        }
        /// <summary>
        /// Atualiza a classe LoggedUserInfo com a última informação do usuário atual
        /// </summary>
        public static void UpdateLoggedUserInfo()
        {
            // The Object parameter of the other overload is never read. It only gives the method a
            // one-argument callback shape.
            UpdateLoggedUserInfo(null);
        }
        /// <summary>
        /// Atualiza a classe LoggedUserInfo com a última informação do usuário atual
        /// </summary>
        public static void UpdateLoggedUserInfo(Object obj)
        {
            UserInfo userInfo = GetUserInfo(TwitterManager.Username);
            // A failed lookup keeps the previous LoggedUserInfo instead of replacing it with null.
            if (userInfo != null)
                LoggedUserInfo = userInfo;
        }
        /// <summary>
        /// Recupera informações de um usuário
        /// </summary>
        /// <param name="username">Usuário do Twitter</param>
        /// <returns>Retorna uma classe UserInfo com os dados do usuário</returns>
        public static UserInfo GetUserInfo(String username)
        {
            XmlDocument xmlResult = new XmlDocument();

            try
            {

                //Faz a chamada da API
                HttpWebResponse webResponse = GetWebResponse("users/show/" + username + ".xml", "GET");

                //Recupera a resposta; a resposta é fechada mesmo se a leitura falhar
                using (webResponse)
                {
                    StreamReader reader = new StreamReader(webResponse.GetResponseStream());

                    xmlResult.LoadXml(reader.ReadToEnd());
                    reader.Close();
                }

                // Preenche os dados
                UserInfo userInfo = new UserInfo();
                // An empty element gives String.Empty. A missing one throws here, and the catch
                // then turns the whole lookup into null.
                userInfo.ScreenName = xmlResult.DocumentElement.SelectSingleNode("/user/screen_name").InnerText;
                userInfo.Name = xmlResult.DocumentElement.SelectSingleNode("/user/name").InnerText;
                userInfo.Location = xmlResult.DocumentElement.SelectSingleNode("/user/location").InnerText;
                userInfo.Url = xmlResult.DocumentElement.SelectSingleNode("/user/url").InnerText;
                userInfo.ProfileImageUrl = xmlResult.DocumentElement.SelectSingleNode("/user/profile_image_url").InnerText;

                return userInfo;
            }
            catch
            {
                // Network, HTTP and parse failures all end here, so the caller cannot tell them
                // apart.
                return null;
            }
        }

        /// <summary>
        /// Recupera uma resposta da API do twitter
        /// </summary>
        /// <param name="urlParameters">Parâmetros da URL. Ex: users/show/username.xml</param>
        /// <param name="method">Método HTTP POST /GET</param>
        /// <returns>Retorna uma resposta HttpWebResponse</returns>
        public static HttpWebResponse GetWebResponse(String urlParameters, String method)
        {
            //Objeto para chamada das funções do Twitter
            HttpWebRequest httpWebRequest = WebRequest.Create(ApiUrl + urlParameters) as HttpWebRequest;

            //Envio os dados para a API do Twitter
            httpWebRequest.Method = method;
            // Credentials are read at call time, so TestLogin's temporary values apply to this
            // request.
            httpWebRequest.Credentials = new NetworkCredential(TwitterManager.Username, TwitterManager.Password);
            return httpWebRequest.GetResponse() as HttpWebResponse;
        }

        /// <summary>
        /// Recupera a data e hora no formato correto do Twitter com a conversão do fuso horário
        /// 
        /// Ex: Mon, 15 Mar 2010 11:48:02 +0000
        /// </summary>
        /// <param name="value">Data e hora em formato de texto</param>
        /// <returns>Retorna uma data e hora no formato DateTime</returns>
        public static DateTime ParseDateTime(String value)
        {
            // Fields are taken by position: weekday, month, day, time, offset, year. An input with
            // fewer than six space-separated parts throws IndexOutOfRangeException.
            String[] arrayData = value.Split(' ');
            // Parses only month, day and year, such as "Mar 15 2010", so the time of day is added
            // in the next step.
            DateTime dateTime = DateTime.Parse(arrayData[1] + " " + arrayData[2] + " " + arrayData[5]);
            dateTime = DateTime.Parse(dateTime.ToString("yyyy-MM-dd") + " " + arrayData[3]);
            // Example: "Mon Mar 15 11:48:02 +0000 2010" with a local offset of -3 hours gives
            // 08:48:02. The offset field is hhmm: it is taken off to reach UTC, and then the
            // local offset of that date is added, minutes and daylight saving included.
            int offset = Convert.ToInt32(arrayData[4]);
            return DateTime.SpecifyKind(dateTime.AddHours(-(offset / 100)).AddMinutes(-(offset % 100)), DateTimeKind.Utc).ToLocalTime();
        }
    }
}
