using System;

namespace Velvetia.Threeter
{
    /// <summary>
    /// Mensagens usadas pela aplicação
    /// </summary>
    public static class Messages
    {
        /// <summary>
        /// Status enviado para testar o login
        /// </summary>
        public const String TestingMessage = "Testando a conexão com o Twitter";
    }
}
