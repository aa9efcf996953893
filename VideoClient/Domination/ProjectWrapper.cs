
/*
 * Exposes the main form's рабочийПроект through IProject2, reading it from the form on each call.
 * Savable reads false and ignores writes while no project is set, and Save forwards directly to
 * the project.
 */
namespace Domination {
    public class ProjectWrapper : IProject2{

        ВидеоКлиент.главнаяФорма главнаяФорма;

        public ProjectWrapper(ВидеоКлиент.главнаяФорма главнаяФорма) {
            this.главнаяФорма = главнаяФорма;
        }

        public bool Savable {
            get {
                return главнаяФорма.рабочийПроект != null && главнаяФорма.рабочийПроект.Savable;
            }
            set {
                if (главнаяФорма.рабочийПроект != null)
                    главнаяФорма.рабочийПроект.Savable = value;
            }
        }

        void IProject2.Save() {
            главнаяФорма.рабочийПроект.Save();
        }
    }
}
