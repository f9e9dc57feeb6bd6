namespace Robot.Layer3.Common.CloudSave
{
    public partial class SaveConflictResolveComponent
    {
        /// <summary>
        /// Runs after the base has built its fill helper, so a newly resolved acceptor is filled
        /// at once.
        /// </summary>
        private void CtorPartial()
        {
            softCurrencyReferenceHelper.Resetup(null, null, FillStateHelper.ModelChangedForSubscription);
            questCurrencyReferenceHelper.Resetup(null, null, FillStateHelper.ModelChangedForSubscription);
            levelNumberReferenceHelper.Resetup(null, null, FillStateHelper.ModelChangedForSubscription);
        }
    }
}
