/*
 * Names the collectable artifacts; each can be recorded as obtained only once.
 */
namespace Assets.Scripts.Core
{
    public enum SC_EArtifact
    {
        GLASSES,
        QUESTION_MARK,
        ICE_BAG,
        FEZ,
        PINE_TREE,
        DRAWN_STAR,
        HAND,
        LAMA,
        SHOOTING_STAR,
        HEART
    }
}
