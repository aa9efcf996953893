using Alrelin.BL.BaseControls.ListViews;

namespace Alrelin.BL.BD
{
    /// <summary>
    /// Checks of a plate number typed in the owners list that the editors make before they take
    /// it: the list is handed in by the form that shows it.
    /// </summary>
    public abstract class DBCorrector
    {
        private static ListViewAutoOwners _owners;

        public static void SetLVAutoOwners(ListViewAutoOwners owners)
        {
            _owners = owners;
        }

        /// <summary>Another row of the list already holds this number.</summary>
        public static bool IsCarNoDupl(string carNo)
        {
            return _owners != null && _owners.IsCarDupl(carNo);
        }

        /// <summary>The row being edited is the one just added.</summary>
        public static bool IsNewEntry
        {
            get { return _owners != null && _owners.IsOnNewItem; }
        }
    }
}
