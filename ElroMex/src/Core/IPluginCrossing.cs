using System.Drawing;
using System.Xml;

namespace ElroMex.Core
{
    /// <summary>
    /// Crossing effect: draws the passage from one slide to the next into the frame buffer.
    /// The renderer calls Begin once, then Proccess, AddFrame and Update for every frame, then End.
    /// </summary>
    public interface IPluginCrossing
    {
        /// <summary>
        /// Name of the effect; projects find the effect again by this name
        /// </summary>
        string Name { get; }

        string Version { get; }

        string Build { get; }

        /// <summary>
        /// Lines shown in the Effects assignator
        /// </summary>
        string[] Description { get; }

        /// <summary>
        /// True when Configure opens a dialog and the effect has parameters to save
        /// </summary>
        bool CanConfigure { get; }

        void Configure();

        /// <summary>
        /// Appends the effect's parameters to _Add, a node of _Doc
        /// </summary>
        void SaveConfiguration(XmlDocument _Doc, XmlNode _Add);

        /// <summary>
        /// Reads the parameters written by SaveConfiguration
        /// </summary>
        void LoadConfiguration(XmlNode _Node);

        /// <summary>
        /// The crossing start, internal buffers are initialized + 1st image is rendered
        /// </summary>
        /// <param name="_CrossingTime">the total crossing time, in seconds</param>
        /// <param name="_Src">image on which the crossing begins</param>
        /// <param name="_Dst">target image of the crossing</param>
        /// <param name="_FrameBuffer">frame buffer which is written to the clip after each pass</param>
        void Begin(double _CrossingTime, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer);

        /// <summary>
        /// Called after each pass with the step of the effect's timer
        /// </summary>
        void Update(double _T);

        /// <summary>
        /// Crossing pass; _Alpha runs from 0 to 1 over the crossing time
        /// </summary>
        void Proccess(double _Alpha, Bitmap _Src, Bitmap _Dst, Bitmap _FrameBuffer);

        /// <summary>
        /// Crossing end; frees what Begin made
        /// </summary>
        void End();
    }
}
