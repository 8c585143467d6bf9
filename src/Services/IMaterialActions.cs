/*
 * Actions on a single material: deleting, copying, editing it and editing its work type
 * parameters, three of them with an optional callback.
 */
using System;
using DentalDB.Base.WorkParameters.Model.Materials;

namespace WorkParamConfigToolWPF.Services
{
    public interface IMaterialActions
    {
        void DeleteMaterial(Material material, Action onConfirm = null);

        void CopyMaterial(Material material);

        void EditMaterial(Material material, Action onNavigationSuccessful = null);

        void EditMaterialWorkTypeParameters(Material material, Action onNavigationSuccessful = null);
    }
}
