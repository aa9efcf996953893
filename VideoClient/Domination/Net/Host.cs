/*
 * Base of the source addresses: network addresses, numbered disks and folder paths, plus a shared
 * Empty instance. TryParse tries these kinds in a fixed order and keeps the first one that accepts
 * the text.
 */
namespace Domination.Net
{
    public abstract class Host
    {
        public static readonly Host Empty = new EmptyHost();

        public abstract bool IsEmpty { get; }

        /// <summary>
        /// Static object.Equals handles nulls and then calls the overridden Equals; writing left ==
        /// right here would call this operator again.
        /// </summary>
        public static bool operator ==(Host left, Host right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(Host left, Host right)
        {
            return !Equals(left, right);
        }

        /// <summary>
        /// The address as text (what ToString gives), for the places that key tables or compare
        /// hosts by their text; null stays null.
        /// </summary>
        public static implicit operator string(Host host)
        {
            return (object)host == null ? null : host.ToString();
        }

        public static Host TryParse(string host)
        {
            // Order matters: "c:80" becomes a DNS address, while "C:\video" fails every network
            // form and the <hdd> form and ends up as a path.
            Host result = NetAddress.TryParse(host);
            if(result == null)
            {
                result = HddDescription.TryParse(host);
                if(result == null)
                    result = PathString.TryParse(host);
            }
            return result;
        }

        public static bool TryParse(string host, out Host result)
        {
            result = TryParse(host);
            return result != null;
        }
    }

    public class EmptyHost : Host
    {
        public override bool IsEmpty
        {
            get { return true; }
        }
    }
}
