/// <summary>
/// Holds one error code and message; an empty code means no error is recorded.
/// </summary>
public class VLibError
{
    public string sCode = "";
    public string sValue = "";
    public void setData(string sCode, string sValue)
    {
        this.sCode = sCode;
        this.sValue = sValue;
    }
    public bool hasData()
    {
        return sCode != "";
    }
}
