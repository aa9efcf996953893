/*
 * Outcome of a user login check; OK is 0, then 1 and 2.
 */
namespace Alrelin.BL.BD.Requests
{
    public enum UserAuthorisationState
    {
        OK = 0,
        WrongPassword,
        UserNotExists
    }
}
