using System.Collections.Generic;

namespace ETModel
{
    /// <summary>
    /// Opens TCP sessions to the game server and closes them when it is disposed.
    /// </summary>
    public class NetworkComponent : Component
    {
        private readonly List<Session> sessions = new List<Session>();

        /// <summary>
        /// address is host:port.
        /// </summary>
        public Session Create(string address)
        {
            int colon = address.LastIndexOf(':');
            Session session = new Session(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
            this.sessions.Add(session);
            return session;
        }

        public override void Dispose()
        {
            if (this.IsDisposed)
            {
                return;
            }
            base.Dispose();

            foreach (Session session in this.sessions)
            {
                session.Dispose();
            }
            this.sessions.Clear();
        }
    }
}
