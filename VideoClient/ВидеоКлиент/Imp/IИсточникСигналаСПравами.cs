namespace ВидеоКлиент.Imp
{
    /// <summary>
    /// A signal source whose use is governed by the user's rights on it.
    /// </summary>
    public interface IИсточникСигналаСПравами : IИсточникСигнала, IОбъектСУровнемДоступа
    {
    }
}
