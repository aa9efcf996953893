using System;
using System.Net;
namespace ВидеоКлиент.utils
{
	public class IP2AdressConverter : IPAdressConverter
	{
	    
		protected override string ConvertTo(IPAddress addr) {
		    if (addr.Equals(IPAddress.Any))
		    {
		       return "Выкл";        
		    }

	        return base.ConvertTo(addr);
	    }
	}
}
