/*
 * Holds the signed-in user's rights in a single lazily created instance. Whenever a non-null user
 * is set or loaded, it pushes that user's per-channel correction and alert settings into
 * AlertDispather. Load picks the auto-enter user from the server options, Save records the current
 * user as the last one, and UserRights throws while no user is set.
 */
using System;

using Mirivio.Extentions.Configuration;
using Mirivio.Extentions.Configuration.Implimentation;
using Alrelin.BL.BD.Users;
using Alrelin.AppFramework;
using Alrelin.BL.BD.Requests;
using Alrelin.BL.Exeptions;
using Alrelin.BL.BD.Channels;

namespace Alrelin.BL.BD
{
	public class AuthUserHelper
	{
		private static object _instLock = new Object();
		private static volatile AuthUserHelper _instance;

		private IServerConfig _config;
		private AuthUserHelper()
		{
			_config = ConfigManager.Instance.Current;
		}
		
		public static AuthUserHelper Instance
		{
			get
			{
				if (_instance == null)
				{
					lock (_instLock)
						if (_instance == null)
							_instance = new AuthUserHelper();
				}

				return AuthUserHelper._instance;
			}
		}

		private UserRights _UR;

		public void Save()
		{
			if (_UR != null)
				if (_UR.ID != 0)
					DCRServerOptions.SetLastUser(_UR.ID);
		}

		/// <summary>
		/// Returns true at once if a user is already set; an auto-enter id of -1 or a failed lookup
		/// leaves no user and returns false.
		/// </summary>
		public bool Load()
		{
			if (_UR != null)
				return true;

			// Установить пользователя
			int userId = DCRServerOptions.GetAutoEnterUserId();
			if (userId == -1)
			{
				_UR = null;
			}
			else
			{
				// Получить пользователя
				try
				{
					_UR = UserRequester.GetUser(userId);
				}
				catch (Exception e) when (e is SettingsBuilderException || e is UserNotExistsException)
				{
					_UR = null;
				}
			}

			if (_UR != null)
				AfterChangeUR(); // Обновить реакции сервера в соответствии с настройками нового пользователя

			return _UR != null;
		}

		/// <summary>
		/// Builds one CorrectionStatus and one AlertStatus per channel, from 0 to
		/// MaxChannelCount-1, both from the same Correction entry; it reads through UserRights, so
		/// it must run only after _UR is non-null.
		/// </summary>
		private void AfterChangeUR()
		{
			try
			{
				// A ComAccessor process skips the status update, and so does a
				// NullReferenceException while reading the application type.
				if (App.ApplicationType == ApplicationType.ComAccessor)
					return;
			}
			catch (NullReferenceException)
			{
				return;
			}

			// Обновить статусы тревог и корректировки
			CorrectionStatus[] cors = new CorrectionStatus[_config.MaxChannelCount];
			AlertStatus[] alert = new AlertStatus[_config.MaxChannelCount];
			for (int i = 0; i < _config.MaxChannelCount; i++)
			{
				cors[i] = CorrectionSettingsWrapper.GetCorrectionStatus(
						AuthUserHelper.Instance.UserRights.Correction[i]);
				alert[i] = CorrectionSettingsWrapper.GetAlertStatus(
						AuthUserHelper.Instance.UserRights.Correction[i]);
			}
			AlertDispather.Instance.UpdateStatuses(cors);
			AlertDispather.Instance.UpdateStatuses(alert);
		}

		/// <summary>
		/// Текущий пользователь
		/// </summary>
		public UserRights UserRights
		{
			get
			{
				if (_UR == null)
					throw new Exception("Пользователь не авторизован");
				return _UR;
			}
			set
			{
				_UR = value;
				if (_UR != null)
					AfterChangeUR();
			}
		}
	}
}
