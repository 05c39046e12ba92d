/*
 * Relays a chat request from the active user session to server events inside a unit of work and
 * returns an empty response.
 */
using ServiceStack;
using cyravik.Contract.Operations.ChatFunctions;
using cyravik.Services.Common;
using NHibernate;
using cyravik.Data.Dal;
using cyravik.Services.ServerEvents;

namespace cyravik.Services.ChatFunctions
{
	/// <summary>
	/// Web service hosted by ServiceStack for called operation 'Chat'
	/// </summary>
	public class ChatService : dvBaseSessionSecuredService
	{
		public object Post(Chat request)
		{
			ChatResponse response = new ChatResponse();
			UnitOfWorkHelpers.Run(UnitOfWork, delegate(ISession _session)
			{
				// BusinessChat is built for each request with the current session and user
				// session.
				BusinessChat chat = new BusinessChat(_session, ActiveUserSession);
				chat.Chat(request);
			});
			return response;
		}
	}

	internal class BusinessChat
	{
		private ISession _session;

		private Usersessions _activeUserSession = null;

		protected log4net.ILog _log = log4net.LogManager.GetLogger("cyravik.Server");

		internal BusinessChat(ISession session, Usersessions activeUserSession)
		{
			_session = session;
			_activeUserSession = activeUserSession;
		}

		internal void Chat(Chat request)
		{
			// The server events singleton sends the request on behalf of the active user session.
			ServerEventsManager.Instance.SendChat(_activeUserSession, request);
		}

	}
}
