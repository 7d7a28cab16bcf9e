/*
 * Declares creating register controllers from an ID, either directly or through TryCreate, and
 * releasing them afterwards.
 */
using DortaTor.Csa.Evaluation.Control;
namespace DortaTor.Csa.Evaluation.Chips.Interfaces;
public interface IRegisterControllerFactory {
    IRegisterController Create(string id);
    bool TryCreate(string id, out IRegisterController? ctrl);
    void Release(IRegisterController ctrl);
}
