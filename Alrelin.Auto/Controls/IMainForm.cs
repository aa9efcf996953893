namespace Alrelin.Auto.Controls
{
    /// <summary>
    /// The recognition server's main windows (FormMainBase and MainFormArch).
    /// </summary>
    public interface IMainForm
    {
    }
}
