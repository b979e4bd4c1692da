/*
 * Lets two input buttons step through the Cinemachine virtual cameras found under this object,
 * wrapping at both ends. Each frame it rewrites every camera's priority so the selected one holds
 * 11 and the others hold 10.
 */
using System;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
public class SelectCinemachineCameraList : MonoBehaviour
{

    public List<ICinemachineCamera> vCameras = new List<ICinemachineCamera>();

    private int indexCamera = 0;

    /// <summary>
    /// These are input button names. The left one is checked first, so releasing both in one frame
    /// steps left.
    /// </summary>
    public String LeftMapping = "";
    public String RightMapping = "";
    void Start()
    {
        vCameras.AddRange(GetComponentsInChildren<ICinemachineCamera>());
    }

    // Update is called once per frame
    void Update()
    {

        if (Input.GetButtonUp(LeftMapping))
        {
            indexCamera--;
            // With three cameras, stepping left from 0 lands on 2. With no cameras the index
            // becomes -1 and no priority is set.
            if(indexCamera < 0)
            {
                indexCamera = vCameras.Count -1;
            }
        }else if(Input.GetButtonUp(RightMapping))
        {
            
            indexCamera++;
            if(indexCamera >= vCameras.Count)
            {
                indexCamera = 0;
            }
        }

        // The selected camera is the live one: it gets the highest priority.
        for (int i = 0; i < vCameras.Count; i++)
            vCameras[i].Priority = i == indexCamera ? 11 : 10;

    }
}
