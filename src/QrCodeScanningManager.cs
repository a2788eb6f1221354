/*
 * Streams the device camera into a RawImage, copies each frame's pixels on the main thread, and
 * decodes them with ZXing on a thread-pool thread. Once decoding returns non-empty text, that text
 * is sent once to the account service. Update drives the cycle through shared flags: isDecoding
 * allows one queued decode at a time, isScanned stops new decodes once text is found, and
 * isCalledApi limits the request to one per scan. Success hides the scanner; failure shows a
 * back/try-again alert, and each button either resets the flags for another scan or closes the
 * scanner. Closing the scanner stops the camera, and opening it again restarts it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dallatix.Core;
using Dallatix.UI;
using Dallatix.UI.AlertPopup;
using UnityEngine;
using UnityEngine.UI;
using ZXing;

public class QrCodeScanningManager : MonoBehaviour
{
    private WebCamTexture camTexture;
    private Rect screenRect;

    [SerializeField]
    public RawImage cameraRenderImage;

    [SerializeField]
    public CanvasScaler scannerFrameCanvasScaler;

    [SerializeField] 
    public Image qrScannerFrameImage;

    [SerializeField]
    public GameObject qrScanner;

    private int qrScanningAreaWidth;
    private int qrScanningAreaHeight;
    /// <summary>
    /// Holds the scanner frame's size as a fraction of the canvas reference resolution, enlarged by
    /// a factor of 1.1. It is computed once in Start.
    /// </summary>
    private Vector2 qrScanningAreaRatio;

    private bool isScanned = false;
    private bool isDecoding = false;
    private int requestWidth;
    private int requestHeight;
    private bool isCalledApi = false;
    private string scannedString = string.Empty;
    
    private IBarcodeReader barcodeReader;

    void Start()
    {
        // The screen size is only a requested camera resolution, and the device may deliver
        // another size. That is why Update reads camTexture.width and height on every frame.
        screenRect = new Rect(0, 0, Screen.width, Screen.height);
		camTexture = new WebCamTexture();
		camTexture.requestedHeight = Screen.height;
		camTexture.requestedWidth = Screen.width;
        cameraRenderImage.texture = camTexture;
		if (camTexture != null)
			camTexture.Play();
		
        barcodeReader = new BarcodeReader();

        // Worked example: with a 1080x1920 reference and a 540x540 frame, scaleFactor scales the
        // frame to 0.5 x 0.28125, and the 1.1 factor then gives 0.55 x 0.309375.
        Vector2 scaleFactor = new Vector2(1/scannerFrameCanvasScaler.referenceResolution.x, 1/scannerFrameCanvasScaler.referenceResolution.y); //scale it to 1
        qrScanningAreaRatio = Vector2.Scale(qrScannerFrameImage.rectTransform.sizeDelta, scaleFactor) * 1.1f;
    }
    
    void OnDestroy()
    {
        if (camTexture != null)
            camTexture.Stop();
    }

    void Update() 
    {
		// Before the camera delivers frames, a Unity webcam texture reports a small placeholder
		// size, so Update does nothing until the width reaches 100.
		if (camTexture.width < 100)
		{
		    return;
		}
		
        int camTextureVideoRotAngle = camTexture.videoRotationAngle;
        // Negating the reported angle counter-rotates the image. For example, videoRotationAngle
        // 90 gives -90, and a vertically mirrored feed adds 180 to give 90.
        int tempAngle = -camTextureVideoRotAngle;

        if (camTexture.videoVerticallyMirrored)
        {
            tempAngle +=  180;
        }
        
        cameraRenderImage.rectTransform.localEulerAngles = new Vector3(0, 0, tempAngle);

        if (camTexture.videoVerticallyMirrored)
        {
            // A uvRect with x 1 and width -1 flips the image horizontally. Together with the extra
            // 180-degree rotation, this undoes the vertical mirroring.
            cameraRenderImage.uvRect = new Rect(1,0,-1,1);
        }
        else
        {
            cameraRenderImage.uvRect = new Rect(0,0,1,1);
        }
        
        // The first branch starts a decode only when none is running and nothing has been scanned.
        // The second branch fires once, after a decode has produced text.
        if (isScanned == false && isDecoding == false)
        {
            try 
            {
                requestWidth = camTexture.width;
                requestHeight = camTexture.height;
                // The whole frame is copied here on the main thread, so the worker decodes a
                // snapshot and never touches the texture itself.
                Color32[] centerPixels = camTexture.GetPixels32();
                
                // Decoder reads requestWidth and requestHeight from the fields, so they are set
                // before queuing; the flag is set here, so later frames queue no second decode.
                isDecoding = true;
                ThreadPool.QueueUserWorkItem(Decoder, centerPixels);
            }
            catch (Exception ex) 
            { 
                // A failed frame is only logged, and the next Update tries again.
                Debug.LogWarning(ex.Message); 
            }
        }
        else if (isScanned && 
                 !isDecoding && 
                 isCalledApi == false && 
                 string.IsNullOrEmpty(scannedString) == false)
        {
            // Setting the flag before the call keeps later frames from sending the same code again
            // while the request is pending.
            isCalledApi = true;
            Singleton<AccountManager>.Instance.CallQRCodeAPI(scannedString, onCallQRCodeAPISuccess, onCallQRCodeAPIFailure);
        }
    }

    private void DisableQrScanner()
    {
        InitAndResetScanner();
        camTexture.Stop();
        qrScanner.SetActive(false);
    }

    private void InitAndResetScanner()
    {
        scannedString = String.Empty;
        isScanned = false;
        isDecoding = false;
        isCalledApi = false;
    }

    private void Decoder(object centerPixels)
    {
        Color32[] centerPixelsToDecode = (Color32[])centerPixels;
        var result = barcodeReader.Decode(centerPixelsToDecode, requestWidth, requestHeight);

        if (result != null)
        {
            Debug.Log("DECODED TEXT FROM QR: " + result.Text);
            scannedString = result.Text;

            // Empty text leaves isScanned false, so the next frame queues another decode.
            if (string.IsNullOrEmpty(scannedString) == false)
            {
                isScanned = true;
            }
        }

        isDecoding = false;
    }

    private void onCallQRCodeAPIFailure(AccountManager.ErrorType errorType)
    {
        // isScanned stays true while scannedString is emptied. Update then takes neither branch,
        // so scanning pauses until one of the alert buttons resets or closes the scanner.
        isCalledApi = false;
        scannedString = string.Empty;
        
        string alertTitle = string.Empty;
        string[] alertContentArgs = null; 
        string alertContentKey = "QR_API_FAILURE_GENERAL";
        string[] confirmBtnArgs = null;
        List<AlertPopupButtonDetails> buttonDetails = new List<AlertPopupButtonDetails>();
        AlertPopupButtonDetails backBtnDetails = new AlertPopupButtonDetails(
            "BACK",
            StandardUIEnum.StandardButtonStyle.GeneralYellow_LC,
            true, 
            true,
            OnQrPopUpBackBtnClick
        );
        
        AlertPopupButtonDetails tryAgainBtnDetails = new AlertPopupButtonDetails(
            "TRY_AGAIN",
            StandardUIEnum.StandardButtonStyle.GeneralYellow_LC,
            true, 
            true,
            OnQrPopUpPanelBtnClick
        );
        
        buttonDetails.Add(backBtnDetails);
        buttonDetails.Add(tryAgainBtnDetails);
        
        AlertPopupDetails alertPopupDetails = new AlertPopupDetails(
            alertTitle,
            alertContentArgs,
            alertContentKey,
            confirmBtnArgs,
            buttonDetails,
            null,
            null
        );
        
        AlertPopupViewControllerBase alert = GameUtil.CreateAlertPopupInstance(alertPopupDetails);
        alert.Show();
    }
    
    private void onCallQRCodeAPISuccess()
    {
        DisableQrScanner();
    }

    /// <summary>
    /// Copies the centered centerWidth x centerHeight block out of a row-major pixel array. The
    /// original array is returned unchanged when the frame already fits inside the block or when
    /// the array length doesn't match the stated size.
    /// </summary>
    private Color32[] GetScannerCenterPixels(Color32[] originalPixels, int orignWidth, int originHeight, int centerWidth, int centerHeight)
	{
		if (orignWidth <= centerWidth && originHeight <= centerHeight)
		{
			return originalPixels;
		}
		
		if (originalPixels.Length != orignWidth * originHeight)
		{
			return originalPixels;
		}

		int decodeAreaWidth = orignWidth > centerWidth ? centerWidth : orignWidth;
		int decodeAreaHeight = originHeight > centerHeight ? centerHeight : originHeight;

		int xStartPos = (orignWidth - decodeAreaWidth) / 2;
		int yStartPos = (originHeight - decodeAreaHeight) / 2;

		int decodeStartIndex = yStartPos * orignWidth + xStartPos;
		int firstLineDecodeEndIndex = decodeStartIndex +  centerWidth - 1;

		int decodeEndIndex = decodeStartIndex + (centerHeight - 1) * orignWidth;
		int lastLineDecodeEndIndex = decodeEndIndex + centerWidth - 1;

		List<Color32> centerPixels = new List<Color32>();
		
		// Trace for a 6x4 frame with a 2x2 center: xStartPos is 2 and yStartPos is 1. The index
		// range runs from 8 to 15, and the column and row tests then keep only indices 8, 9, 14
		// and 15.
		for (int index = 0; index < originalPixels.Length; index ++)
		{
			if (index >= decodeStartIndex && 
			    index <= lastLineDecodeEndIndex &&
			    index % orignWidth >= xStartPos &&
			    index % orignWidth < orignWidth - xStartPos &&
			    index / orignWidth >= yStartPos &&
			    index / orignWidth < originHeight - yStartPos)
			{
				centerPixels.Add(originalPixels[index]);
			}
		}

		return centerPixels.ToArray();
	}

    /// <summary>
    /// The flags are reset before the scanner is shown, so state left over from an earlier scan or
    /// a failed request can't skip decoding.
    /// </summary>
    public void OnQrScannerBtnClick()
    {
        InitAndResetScanner();
        if (camTexture != null)
            camTexture.Play();
        qrScanner.SetActive(true);
    }
    
    public void OnQrPopUpPanelBtnClick()
    {
        InitAndResetScanner();
    }
    
    public void OnQrBackBtnClick()
    {
        DisableQrScanner();
    }
    
    public void OnQrPopUpBackBtnClick()
    {
        DisableQrScanner();
    }
}
