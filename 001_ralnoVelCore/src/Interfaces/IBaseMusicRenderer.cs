namespace ralnoVel.Core.Interfaces
{
    public interface IBaseMusicRenderer
    {
        /// <summary>
        ///     Draw everything that needs to be drawn
        /// </summary>
        void OnDraw();
    }
}
