/*
 * Three authorisation modes with explicit values: AllowHide, AllowExit and Reenter.
 */
namespace Alrelin.BL.BaseControls
{
    public enum AuthorisationMode
    {
        AllowHide=0,
        AllowExit=1,
        Reenter=2
    }
    
}
