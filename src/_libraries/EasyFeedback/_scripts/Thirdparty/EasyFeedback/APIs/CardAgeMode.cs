/*
 * Card aging modes: regular, at 0, or pirate.
 */
namespace EasyFeedback.APIs{
    public enum CardAgeMode{regular, pirate}
}
