/*
 * Answers per camera whether titles are used for YUV by calling the delegate given at
 * construction.
 */
using ВидеоКлиент.Imp;
using System;

namespace ВидеоКлиент.Логика {
    public class НастройкиОбщие {

        private readonly Func<Видеовход, bool> getUseYUV;

        public НастройкиОбщие(Func<Видеовход, bool> getUseYUV) {
            this.getUseYUV = getUseYUV;
        }

        public bool ИспользоватьТитрыДляYUV(Видеовход camera) {
            return getUseYUV.Invoke(camera);
        }
    }
}
