/*
 * Plain holders for an API reply: a status with a message, and a status with a validate flag.
 */
using System.Xml.Serialization;
using Api4;
public class APIErrorMessageModel {
    public bool status;
    public string message;
}
public class APIGeneralResponseModel {
    public string status;
    public bool validate;
}
