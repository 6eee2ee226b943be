namespace PSVideoIntrf
{
  /// <summary>
  /// Handles unmanaged buffer frames produced by a decoder.
  /// </summary>
  public delegate void PSMediaBufferDecodedHandler(object sender, PSMediaBufferDecodedArgs args);
}
