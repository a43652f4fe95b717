/*
 * Base for handlers bound to one command string and an owner of type T. Subclasses implement
 * Execute for a RedCorona.Net client and the command's parts.
 */
using RedCorona.Net;

namespace Utilities.Sockets
{
    /// <summary>
    /// Обработчик событий связанных с командой
    /// </summary>
    public abstract class CommandHandler<T>
    {
        protected readonly string command;
        protected readonly T commandOwner;
        public string Command { get { return command; } }
        protected CommandHandler(string sCommand, T commandOwner)
        {
            command = sCommand;
            this.commandOwner = commandOwner;
        }
        public abstract void Execute(ClientInfo client, string[] cmd);
    }
}
