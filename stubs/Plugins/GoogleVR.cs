// Stand-in for the Google VR SDK's HelloVR sample namespace: only a using directive names it.
namespace GoogleVR.HelloVR { }
