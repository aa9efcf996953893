/*
 * Holds the account the client runs under as one shared instance. The account starts out
 * anonymous, and CurrentAccountChanged is raised when a different account is stored. An account's
 * identity is its Name alone: equality, the hash code, the anonymous test and the change check in
 * the setter all compare names.
 */
using System;
using System.Xml.Serialization;

namespace odm.ui.core
{
	[XmlRoot(ElementName = "Account", IsNullable = false)]
	public struct Account
	{
		public static readonly Account Anonymous = new Account { Name = string.Empty, Password = string.Empty };

	    private string _password;
		public string Password
		{
			get { return _password ?? string.Empty; }
			set { _password = value; }
		}

		private string _name;
		public string Name
		{
			get { return _name ?? string.Empty; }
			set { _name = value; }
		}

		/// <summary>
		/// Является ли учетная запись анонимной 
		/// </summary>
		public bool IsAnonymous
		{
			// Anonymous has an empty name, and null names read back as empty. So default(Account),
			// and any account with an empty name, counts as anonymous whatever its password.
			get { return Anonymous.Equals(this); }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
			{
				return false;
			}
			var another = (Account) obj;
			return Name == another.Name;
		}

		public static bool operator ==(Account that, Account another)
		{
			return that.Equals(another);
		}

		public static bool operator !=(Account that, Account another)
		{
			return !(that == another);
		}

		public override int GetHashCode()
		{
			return Name.GetHashCode();
		}
	}

    public sealed class AccountManager
	{
		private Account _currentAccount = Account.Anonymous;

		private AccountManager()
		{
			_currentAccount = Load();
		}

		public event EventHandler CurrentAccountChanged;

		private static readonly AccountManager _instance = new AccountManager();
		public static AccountManager Instance
		{
			get { return _instance; }
		}

		public Account CurrentAccount
		{
			get { return _currentAccount; }
			private set
			{
				// An account with the same name but a new password compares equal, so it is
				// neither stored nor announced.
				if (_currentAccount == value)
				{
					return;
				}
				_currentAccount = value;
				if (CurrentAccountChanged != null)
				{
					CurrentAccountChanged(this, EventArgs.Empty);
				}
			}
		}

		public bool Autorized
		{
			get { return Account.Anonymous != CurrentAccount; }
		}

		private Account Load()
		{
			return Account.Anonymous;
		}

	}
}
