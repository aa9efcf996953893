/*
 * An Exception subclass that adds no members or constructors of its own.
 */
using System;


namespace Alrelin.AppFramework.Core.Exeptions
{
    public class EntryCorryptException: Exception
    {
    }
}
