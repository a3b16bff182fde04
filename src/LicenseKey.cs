/*
 * Reads an integer from the native fndi64 export, which GetHDDNo returns as a decimal string, and
 * at Start XORs the inspector-set userCode with two fixed integers in turn.
 */
using UnityEngine;
using System.Runtime.InteropServices;

public class LicenseKey : MonoBehaviour
{
    public int userCode;

    [DllImport("fndi64")]

    public static extern int fndi();

    string GetHDDNo()
    {
        //从dll中获取硬盘序列号，为整数类型    

        int HDDCode = fndi();

        //将获取到的硬盘序列号转换为字符串类型            

        string strHDDCode = HDDCode.ToString();

        return strHDDCode;
    }

    // Use this for initialization
    void Start()
    {
        int xor1 = 493827156;
        int temp = userCode ^ xor1;
        int xor2 = 567891234;
        int final = temp ^ xor2;
    }

    // Update is called once per frame
    void Update()
    {

    }

}
