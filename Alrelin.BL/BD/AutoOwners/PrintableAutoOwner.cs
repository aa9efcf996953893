/*
 * Wraps an AutoOwner for display so that empty fields read "-нет-". A null owner is replaced by a
 * new placeholder record on the default policy. Otherwise the caller's instance is changed in
 * place.
 */
using Alrelin.BL.BD.Colors;

namespace Alrelin.BL.BD.AutoOwners
{
    public class PrintableAutoOwner
    {
        private const string EmpryStr = "-нет-";
        public AutoOwner AutoOwner;

        public PrintableAutoOwner(AutoOwner owner)
        {
            if (owner == null)
            {
                this.AutoOwner = new AutoOwner(0, null, EmpryStr, EmpryStr, EmpryStr, "default_policy", null, null);
                return;
            }

            this.AutoOwner = owner;
            if (string.IsNullOrEmpty(this.AutoOwner.OwnerName))
            {
                // Going through the setters means each filled-in placeholder sets IsChanged on the
                // caller's object.
                this.AutoOwner.OwnerName = EmpryStr;
            }

            if (string.IsNullOrEmpty(this.AutoOwner.Mark))
            {
                this.AutoOwner.Mark = EmpryStr;
            }

            if (string.IsNullOrEmpty(this.AutoOwner.Model))
            {
                this.AutoOwner.Model = EmpryStr;
            }
        }
    }
}
